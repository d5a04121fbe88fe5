/*
 * A spinner that drops its background while disabled and shows or hides an enclosing GroupLabel
 * along with itself. Initialize keeps the background the spinner started with, and the Enabled
 * setter switches between that drawable and none.
 */
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Runtime;

namespace Controls
{
    public class EnhancedSpinner : AppCompatSpinner
    {
        //===============================================================
        #region Private Fields

        private Drawable selectorDrawable;

        #endregion
        //===============================================================
        #region Constructors

        public EnhancedSpinner(Context context) : base(context)
        {
            Initialize();
        }

        public EnhancedSpinner(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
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
        //===============================================================
        #region Inherited Methods

        private void Initialize()
        {
            // Captured once at construction; every later enable restores this same drawable.
            selectorDrawable = Background;
        }

        #endregion
        //===============================================================
        #region Public Properties

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;

                // A null background while disabled; re-enabling puts back the drawable kept in
                // Initialize.
                Background = (value) ? selectorDrawable : null;
            }
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;

                // Only a direct GroupLabel parent is updated, so the caption above the spinner
                // shows and hides with it.
                if (Parent is GroupLabel groupLabel)
                {
                    groupLabel.Visibility = value;
                }
            }
        }

        #endregion
        //===============================================================
    }
}
