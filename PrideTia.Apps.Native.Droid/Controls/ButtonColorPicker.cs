/*
 * Shows a button whose right side holds a colour swatch for the current selection and lets the
 * user pick a new colour from a list. A click opens ButtonColorPickerDialogFragment through the
 * main activity's fragment manager and passes it the button text as the title, AllColors as the
 * choices, the current colour and a callback. When the dialog reports a pick, the callback redraws
 * the swatch and then raises NewColorSelected. AllColors must be set before the first click,
 * because the dialog looks up the current colour in that list.
 */
using Android.Content;
using PrideTia.Apps.Native.Droid.Util;
using System;
using System.Collections.Generic;
using ColorVM = PrideTia.Apps.ViewModels.Common.ColorVM;
using Color = BraneLin.Apps.Common.Drawing.Color;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Common.Extensions;
using PrideTia.Apps.ViewModels.Common;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.Types;
using Android.Graphics;
using AndroidX.Fragment.App;
using BraneLin.Apps.Common.ExceptionHandling;
using Android.Graphics.Drawables;
using Android.Widget;
using PrideTia.Apps.Native.Droid;
using BraneLin.Apps.UI.Droid.Util;

namespace Controls;

public class ButtonColorPicker : Button
{
    private Color selectedColor;
    public Color SelectedColor
    {
        get { return selectedColor; }
        // Each assignment stores the colour and rebuilds the swatch as a new 24dp square with 2dp
        // rounded corners. It is placed in the right-hand compound drawable slot, so it replaces
        // any drawable already on that side.
        set
        {
            selectedColor = value;
            var shape = new GradientDrawable();
                
            shape.SetColor((int)selectedColor.ToPlatformColor()); // This will be the background color

            shape.SetCornerRadius(PixelHelper.DipToPixels(2));

            shape.SetSize(PixelHelper.DipToPixels(24), PixelHelper.DipToPixels(24));
            SetCompoundDrawablesWithIntrinsicBounds(null, null, shape, null);
        }
    }
    public List<ColorVM> AllColors { get; set; }
    /// <summary>
    /// Raised after every pick from the dialog, even when the same colour is chosen again.
    /// </summary>
    public event Action<Color> NewColorSelected;

    public ButtonColorPicker(Context context)
        : base(context)
    {
        Initialize();
    }
    /// <summary>
    /// This handle constructor does not call Initialize, so an instance built this way gets no text
    /// styling and no Click handler.
    /// </summary>
    public ButtonColorPicker(nint javaReference, Android.Runtime.JniHandleOwnership transfer)
        : base(javaReference, transfer)
    {
    }
    public ButtonColorPicker(Context context, Android.Util.IAttributeSet attrs)
        : base(context, attrs)
    {
        Initialize();
    }
    public ButtonColorPicker(Context context, Android.Util.IAttributeSet attrs, int defStyle)
        : base(context, attrs, defStyle)
    {
        Initialize();
    }
    private void Initialize()
    {
        // Text style, size and colour are applied here in code, so they override any values given
        // in layout attributes.
        this.SetTextAppearanceExt(Context, 16843678);
        SetTextSize(Android.Util.ComplexUnitType.Sp, 16);
        SetTextColor(ColorHelper.GetPrimaryTextColor());
        Click += ButtonColorPicker_Click;
    }

    private void ButtonColorPicker_Click(object sender, EventArgs e)
    {
        try
        {
            var mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
            // The dialog receives the private dialogColorSelected method rather than the event, so
            // the swatch is updated before listeners hear about the new colour.
            var fragment = new ButtonColorPickerDialogFragment(Text, AllColors, selectedColor, dialogColorSelected);
            fragment.Show(mainActivity.SupportFragmentManager, null);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            return;
        }
    }

    private void dialogColorSelected(ColorVM colorVM)
    {
        // Going through the property setter, not the field, is what redraws the swatch.
        SelectedColor = colorVM.Value;
        NewColorSelected?.Invoke(colorVM.Value);
    }

}
