/*
 * A button that shows an optional date and lets the user pick one in a dialog. Tapping it hides
 * the keyboard and shows a NullableDatePickerFragment seeded with the current Date and
 * MinimumDate. The fragment's pick comes back through Frag_DateSelectedHandler, which stores it in
 * Date and raises DateSelected only when the day actually changed. Setting Date redraws the text:
 * a formatted date in the primary color, or a localized prompt in the tertiary color when it is
 * null. The Enabled override swaps the drop-down arrow, background and left padding, and
 * Visibility is copied onto an enclosing GroupLabel so its caption hides with the button.
 */
using Android.Widget;
using BraneLin.Apps.Common.DateTimes;
using DateOnly = System.DateOnly;
using static BraneLin.Apps.Common.Extensions.DateOnlyExtensions;
using Android.Views;
using AndroidX.Fragment.App;
using Android.Runtime;
using Android.Content;
using Android.Util;
using PrideTia.Apps.Native.Droid;
using BraneLin.Apps.Common.DependencyServices;
using System;
using Android.Graphics.Drawables;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.ExceptionHandling;

namespace Controls
{
    public class ButtonNullableDatePicker : Button
    {
        //===============================================================================
        #region Private Fields

        private DateOnly? date = null;

        /// <summary>
        /// Background captured in Initialize and put back whenever the button is enabled; the
        /// Enabled setter clears the background while disabled, so without this copy it could not
        /// be restored.
        /// </summary>
        private Drawable selectorDrawable;

        #endregion
        //===============================================================================
        #region Public Events and Properties

        public event Action<DateOnly> DateSelected;

        public DateOnly? Date
        {
            get => date;
            set
            {
                date = value;

                // Text and color are replaced on every set, so assigning the same value again
                // still refreshes the display.
                if (value != null)
                {
                    SetTextColor(ColorHelper.GetPrimaryTextColor());
                    Text = value.Value.ToDateTime().ToSemiLongDate();
                }
                else
                {
                    SetTextColor(ColorHelper.GetTertiaryTextColor());
                    Text = XDependencyService.Get<ILocalizer>().GetString("msgSelectDate");
                }
            }
        }

        /// <summary>
        /// Passed to the picker dialog as its earliest selectable day; only the year, month and day
        /// are used there, and null leaves the dialog without a lower bound.
        /// </summary>
        public DateTime? MinimumDate { get; set; }

        #endregion
        //===============================================================================
        #region Constructors

        public ButtonNullableDatePicker(Context context) : base(context)
        {
            Initialize();
        }
        public ButtonNullableDatePicker(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }
        public ButtonNullableDatePicker(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ButtonNullableDatePicker(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        #endregion
        //===============================================================================
        #region Private Helper Methods

        private void Initialize()
        {
            selectorDrawable = Background;

            this.SetTextAppearanceExt(Context, 16843678);
            this.SetTextSize(ComplexUnitType.Sp, 16);
            SetTextColor(ColorHelper.GetPrimaryTextColor());

            SetPadding();

            Click += TextDatePicker_Click;

            // Assigning Enabled to itself runs the overridden setter once, which sets the arrow
            // drawable, background and padding for the starting state.
            Enabled = Enabled;
        }
        private void SetPadding()
        {
            // Only the left padding depends on the state; top, right and bottom keep their current
            // values.
            int paddingLeft = Enabled ? LayoutManagerBase.FieldPaddingEnabled : LayoutManagerBase.FieldPaddingDisabled;

            SetPadding(paddingLeft, PaddingTop, PaddingRight, PaddingBottom);
        }

        #endregion
        //===============================================================================
        #region Event Handlers

        private void TextDatePicker_Click(object sender, EventArgs e)
        {
            try
            {
                var mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;

                mainActivity.HideKeyboard();

                // No first day of week is passed, so the dialog keeps its own default.
                NullableDatePickerFragment frag = new NullableDatePickerFragment(Date, MinimumDate, null);
                // A new fragment and a new subscription are made on every tap.
                frag.DateSelectedHandler += Frag_DateSelectedHandler;

                frag.Show(mainActivity.SupportFragmentManager, null);

            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void Frag_DateSelectedHandler(DateOnly newDate)
        {
            try
            {
                var oldValue = Date;

                Date = newDate;

                // Date has already been set above, so the text refreshes even when this comparison
                // is false. A null old value always differs, so the first pick raises
                // DateSelected; picking the same day again does not.
                if (oldValue != newDate)
                {
                    DateSelected?.Invoke(newDate);
                }
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #endregion
        //===============================================================================

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;

                // Zero removes the compound drawable, so the drop-down arrow appears only while
                // enabled.
                int rightDrawable = value ? PrideTia.Apps.Native.Droid.Resource.Drawable.ic_arrow_drop_down_gray_24 : 0;

                this.SetCompoundDrawablesWithIntrinsicBounds(0, 0, rightDrawable, 0);
                Background = value ? selectorDrawable : null;
                SetPadding();
            }
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;

                if (Parent is GroupLabel groupLabel)
                {
                    groupLabel.Visibility = value;
                }
            }
        }
    }
}
