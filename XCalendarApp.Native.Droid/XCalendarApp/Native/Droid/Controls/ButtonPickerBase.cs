/*
 * Button used as a picker. Every constructor applies the same primary text colour, 16 sp text size
 * and normal sans-serif typeface. Setting Enabled to true shows a down-chevron on the right, and
 * setting it to false removes the chevron. Setting Visibility also applies the value to a parent
 * GroupLabel, when there is one.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using PrideTia.Apps.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Controls
{
    public class ButtonPickerBase : Button
    {
        public ButtonPickerBase(Context context) : base(context)
        {
            Initialize();
        }

        public ButtonPickerBase(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public ButtonPickerBase(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public ButtonPickerBase(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            this.SetTextColor(ColorHelper.GetPrimaryTextColor());
            this.SetTextSize(ComplexUnitType.Sp, 16);
            this.Typeface = Typeface.Create(Typeface.SansSerif, TypefaceStyle.Normal);
        }

        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                // Zero as a resource ID makes SetCompoundDrawablesWithIntrinsicBounds draw nothing
                // on that side, so a disabled button loses the chevron.
                int chevronId = value ? Resource.Drawable.ic_chevron_down_black_24dp : 0;
                SetCompoundDrawablesWithIntrinsicBounds(0, 0, chevronId, 0);
            }
        }

        public override ViewStates Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
                // A parent that is not a GroupLabel is left unchanged.
                var groupLabel = this.Parent as GroupLabel;
                if (groupLabel != null)
                {
                    groupLabel.Visibility = value;
                }
            }
        }
    }
}
