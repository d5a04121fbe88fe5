using Android.Content;
using Android.Graphics.Drawables;
using Android.Runtime;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;

namespace Controls
{
    /// <summary>
    /// Text field with suggestions that looks like EnhancedEditText: it drops its background and
    /// uses the disabled padding when disabled, and shows or hides a surrounding GroupLabel
    /// together with itself.
    /// </summary>
    public class EnhancedAutoCompleteTextView : AutoCompleteTextView
    {
        private Drawable selectorDrawable;

        public EnhancedAutoCompleteTextView(Context context) : base(context)
        {
            Initialize();
        }

        public EnhancedAutoCompleteTextView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public EnhancedAutoCompleteTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        public EnhancedAutoCompleteTextView(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        private void Initialize()
        {
            SetTextColor(ColorHelper.GetPrimaryTextColor());

            selectorDrawable = Background;

            SetPadding();
        }

        private void SetPadding()
        {
            int paddingLeft = Enabled ? LayoutManagerBase.FieldPaddingEnabled : LayoutManagerBase.FieldPaddingDisabled;

            SetPadding(paddingLeft, PaddingTop, paddingLeft, PaddingBottom);
        }

        /// <summary>
        /// One logical line (no line breaks can be typed) that wraps onto up to 10 lines instead
        /// of scrolling sideways.
        /// </summary>
        public void SetSingleLineWrapped()
        {
            InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            SetSingleLine(true);
            SetMaxLines(10);

            SetHorizontallyScrolling(false);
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
