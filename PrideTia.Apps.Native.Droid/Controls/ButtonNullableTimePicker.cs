/*
 * Shows a button that holds an optional time of day. When no time is set, the button shows a
 * localized prompt in a tertiary text colour. A click hides the keyboard and opens
 * NullableTimePickerFragment with the current time and a 24-hour flag read from the application
 * settings. The fragment's result goes back through the Time property, and TimeSelected is raised
 * only when the value actually changes. The Enabled override keeps the drop-down icon, the
 * background and the left padding in step with the enabled state. The Visibility override copies
 * changes to a parent GroupLabel.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Types;
using PrideTia.Apps.Common.Extensions;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;
using System;
using BraneLin.Apps.Common.Extensions;
using Button = Android.Widget.Button;
using Resource = _Microsoft.Android.Resource.Designer.Resource;
using JniHandleOwnership = Android.Runtime.JniHandleOwnership;

namespace Controls;

public class ButtonNullableTimePicker : Button
{
    private TimeOnly? _time = null;
    public TimeOnly? Time
    {
        // Setting a value shows it through ToTimeFormat in the primary colour. Setting null shows
        // the "msgSelectTime" string in the tertiary colour, and the stored value stays null.
        set 
        {
            _time = value;
            if (value != null)
            {
                SetTextColor(ColorHelper.GetPrimaryTextColor());
                Text = value.Value.ToTimeFormat();
            }
            else 
            {
                SetTextColor(ColorHelper.GetTertiaryTextColor());
                Text = XDependencyService.Get<ILocalizer>().GetString("msgSelectTime");
            }
        }
        get { return _time; }
    }

    /// <summary>
    /// Raised only when a pick differs from the previous value, and a first pick made while the
    /// value is null always counts as a change.
    /// </summary>
    public event Action<TimeOnly> TimeSelected;
    
    public ButtonNullableTimePicker (Context context) 
        : base (context)
    {
        Initialize ();
    }

    /// <summary>
    /// This handle constructor does not call Initialize, so an instance built this way gets no
    /// click handler and no saved background.
    /// </summary>
    public ButtonNullableTimePicker(nint javaReference, JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }

    public ButtonNullableTimePicker (Context context, Android.Util.IAttributeSet attrs) 
        : base (context, attrs)
    {
        Initialize();
    }

    public ButtonNullableTimePicker (Context context, Android.Util.IAttributeSet attrs, int defStyle) 
        : base (context, attrs, defStyle)
    {
        Initialize();
    }

    Drawable selectorDrawable;

    void Initialize ()
    {

        // The original background is saved before anything changes it, so that re-enabling the
        // button can restore it after disabling set it to null.
        selectorDrawable = Background;
        
        this.SetTextAppearanceExt(Context, 16843678);
        SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
        SetTextColor(ColorHelper.GetPrimaryTextColor());
        SetPadding();

        Click += TextTimePicker_Click;
        // Assigning Enabled to itself runs the overridden setter once, which applies the icon,
        // background and padding for the state the button starts in.
        Enabled = Enabled;
    }

    void SetPadding()
    {
        // Only the left padding depends on the enabled state. The top, right and bottom padding
        // keep their current values.
        var paddingLeft = Enabled ? LayoutManagerBase.FieldPaddingEnabled : LayoutManagerBase.FieldPaddingDisabled ;
        SetPadding(paddingLeft, PaddingTop, PaddingRight, PaddingBottom);
    }

    void TextTimePicker_Click(object sender, EventArgs e)
    {
        try
        {
            var appSettings = XDependencyService.Get<ICommonApplicationSettings>();
            var activity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
            activity.HideKeyboard();

            // The fragment receives _time, which may be null, and the fragment then falls back to
            // its own default.
            var frag = new NullableTimePickerFragment (_time, appSettings.TimeDisplayFormat == TimeDisplayFormat.Hours24);
            frag.TimeSelectedHandler += Frag_TimeSelectedHandler;
            frag.Show (activity.SupportFragmentManager, null);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            return;
        }
    }

    void Frag_TimeSelectedHandler(TimeOnly newTime)
    {
        try
        {
            var oldTime = Time;
            Time = newTime;

            // The comparison is made on TimeOnly? values, so a pick of the time already shown
            // updates the text but raises no event.
            if (oldTime != newTime)
                TimeSelected?.Invoke (newTime);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            return;
        }
    }

    public override bool Enabled
    {
        set 
        { 
            base.Enabled = value; 
        
            // A resource id of 0 clears the right-hand icon, so a disabled button shows no
            // drop-down arrow.
            var downIcon = value ? Resource.Drawable.ic_arrow_drop_down_gray_24 : 0;
            SetCompoundDrawablesWithIntrinsicBounds(0, 0, downIcon, 0);
            // A null background when disabled removes the pressed-state visuals; the saved
            // drawable is put back when the button is enabled again.
            Background = value ? selectorDrawable : null;
            SetPadding();
        }
        get { return base.Enabled; }
    }

    public override ViewStates Visibility
    {
        set 
        { 
            base.Visibility = value; 
            // The parent GroupLabel is given the same visibility, so hiding the button also hides
            // its label.
            if (Parent is GroupLabel groupLabel)
                groupLabel.Visibility = value;
        }
        get { return base.Visibility; }
    }
}
