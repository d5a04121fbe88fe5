/*
 * Image button whose look changes when it is enabled or disabled. Construction saves the initial
 * background and right padding. The Enabled setter restores both when enabled; when disabled it
 * drops the background and moves that padding to the left side.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace Controls
{
    public class CategoryColorButton : ImageButton
    {
        /// <summary>
        /// Right padding captured at construction. It is reused as right padding when enabled and
        /// as left padding when disabled, so 12 gives (0,0,12,0) or (12,0,0,0), with the other
        /// sides always forced to 0.
        /// </summary>
        private int enabledPaddingRight;
        private Drawable selectorDrawable;

        public CategoryColorButton(Context context) : base(context)
        {
            Initialize();
        }

        public CategoryColorButton(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public CategoryColorButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public CategoryColorButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        private void Initialize()
        {
            selectorDrawable = Background;
            enabledPaddingRight = PaddingRight;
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

                if (value)
                {
                    Background = selectorDrawable;

                    SetPadding(0, 0, enabledPaddingRight, 0);

                    // SetForegroundGravity exists from API 23, so older devices only get the
                    // background and padding change.
                    if ((int)Build.VERSION.SdkInt >= 23)
                        SetForegroundGravity(GravityFlags.CenterVertical | GravityFlags.Left);
                }
                else
                {
                    Background = null;

                    SetPadding(enabledPaddingRight, 0, 0, 0);

                    if ((int)Build.VERSION.SdkInt >= 23)
                        SetForegroundGravity(GravityFlags.CenterVertical | GravityFlags.Right);
                }
            }
        }
    }
}
