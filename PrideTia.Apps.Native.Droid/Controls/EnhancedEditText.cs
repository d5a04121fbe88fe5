/*
 * An EditText that can be made read-only or disabled while keeping a matching look. Both Enabled
 * and ReadOnly swap between the background captured in Initialize and no background, then
 * recompute the horizontal padding, so whichever setter ran last decides the look. ReadOnly turns
 * editing off by parking the key listener in a field and restores it later, while keeping the text
 * selectable for copying. The Visibility override copies its value to a GroupLabel that is the
 * parent or grandparent, so a caption hides together with the field.
 */
using Android.Content;
using Android.Graphics.Drawables;
using Android.Widget;
using Android.Util;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.Native.Droid;
using Android.Views;
using Android.Runtime;
using Android.Text.Method;
using Android.Text;

namespace Controls
{
    public class EnhancedEditText : EditText
    {
        //===========================================================================================
        #region Private Fields

        private Drawable selectorDrawable;

        /// <summary>
        /// Key listener saved while ReadOnly is true so editing can be turned back on; it holds
        /// whichever listener was in place at the last switch to read-only.
        /// </summary>
        private IKeyListener originalKeyListener;

        private bool readOnly;

        #endregion
        //===========================================================================================
        #region Constructors

        public EnhancedEditText(Context context) : base(context)
        {
            Initialize();
        }

        public EnhancedEditText(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public EnhancedEditText(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        public EnhancedEditText(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        #endregion
        //===========================================================================================
        #region Override Methods

        private void Initialize()
        {
            SetTextColor(ColorHelper.GetPrimaryTextColor());

            selectorDrawable = Background;

            SetPadding();
        }
        private void SetPadding()
        {
            // A field that is disabled or read-only gets the other padding value, applied to both
            // left and right.
            int paddingLeft = Enabled && !ReadOnly ? LayoutManagerBase.FieldPaddingEnabled : LayoutManagerBase.FieldPaddingDisabled;

            SetPadding(paddingLeft, PaddingTop, paddingLeft, PaddingBottom);
        }

        #endregion
        //===========================================================================================
        #region Public Helper Functions

        public void SetSingleLineWrapped()
        {
            // The input type is set before SetSingleLine, which adjusts it further. SetSingleLine
            // also limits the view to one line with horizontal scrolling, so the next two calls
            // raise the limit to 10 lines and turn scrolling off, letting long text wrap.
            InputType = InputTypes.ClassText | InputTypes.TextFlagCapSentences;
            SetSingleLine(true);
            SetMaxLines(10);

            SetHorizontallyScrolling(false);
        }

        #endregion
        //===========================================================================================
        #region Public Properties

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

        public bool ReadOnly
        {
            get => readOnly;
            set
            {
                readOnly = value;

                // Allow copy/paste of text. Turning it off also turns off clicks and touch focus,
                // so it comes before the key listener is put back.
                SetTextIsSelectable(value);

                if (value is true)
                {
                    // The null check keeps a second call with true from overwriting the saved
                    // listener with null.
                    if (KeyListener is object)
                    {
                        // Disable editing
                        originalKeyListener = KeyListener;
                        KeyListener = null;
                    }
                }
                else
                {
                    // Restores only when editing is currently off, so setting false on an editable
                    // field changes nothing here.
                    if (KeyListener is null)
                    {
                        // Enable editing
                        KeyListener = originalKeyListener;
                        FocusableInTouchMode = true;
                    }
                }

                // Reads the field just set; a later Enabled set can replace this background again.
                Background = readOnly is false ? selectorDrawable : null;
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
                // Also covers a field wrapped in one extra layout inside a GroupLabel.
                if (Parent?.Parent is GroupLabel groupLabel1)
                {
                    groupLabel1.Visibility = value;
                }
            }
        }

        #endregion
        //===========================================================================================
    }
}
