/*
 * Spinner that hides its background while disabled and restores the background it had at
 * construction when enabled again. It also passes visibility changes on to a GroupLabel that is
 * its direct parent, so hiding the spinner hides its caption too.
 */
namespace Controls
{
    using System;
    using global::Android.Content;
    using global::Android.Util;
    using global::Android.Views;
    using global::Android.Widget;
    using AndroidX.AppCompat.Widget;
    using XCalendarApp.Native.Droid;

    public class EnhancedSpinner : AppCompatSpinner
    {
        #region Variables
        private global::Android.Graphics.Drawables.Drawable selectorDrawable;
        #endregion

        #region Constructor
        public EnhancedSpinner(Context context) : base(context)
        {
            Initialize();
        }
        public EnhancedSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base
    (javaReference, transfer)
        {
            Initialize();
        }
        public EnhancedSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public EnhancedSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            // Saved so that Enabled can restore it after clearing it.
            selectorDrawable = Background;
        }
        #endregion

        #region Overriden Properties
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                Background = value ? selectorDrawable : null;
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
                // Only the direct parent is checked here, unlike the edit box, which also checks
                // the grandparent.
                if (Parent is GroupLabel label)
                {
                    label.Visibility = value;
                }
            }
        }
        #endregion
    }
}
