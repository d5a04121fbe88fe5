/*
 * Extends the platform text box with a look for the enabled and read-only states. While the box is
 * disabled or read-only, its original background is removed and the disabled padding is applied;
 * both come back once it is editable again. Read-only mode removes the key listener and keeps a
 * copy, so editing can be restored later. Visibility changes are copied onto a GroupLabel that
 * wraps the box.
 */
using System;
using Android.Content;
using Android.Text;
using Android.Util;
using Android.Widget;
using XCalendarApp.Native.Droid;
using XCalendarApp.Native.Droid.Util;

namespace Controls
{
    public class EnhancedEditText : EditText
    {
        #region Variables
        /// <summary>
        /// Background captured at construction and put back whenever the box becomes editable.
        /// </summary>
        private Android.Graphics.Drawables.Drawable selectorDrawable;
        /// <summary>
        /// Key listener saved while read-only mode is on.
        /// </summary>
        private Android.Text.Method.IKeyListener originalKeyListener;
        private bool readOnly;
        #endregion
        #region Constructor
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
        public EnhancedEditText(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }
        #endregion

        #region Private Methods
        private void Initialize()
        {
            SetTextColor(ColorHelper.GetPrimaryTextColor());
            // Must run before any Enabled or ReadOnly change clears Background; otherwise null
            // would be saved as the background to restore.
            selectorDrawable = Background;
            SetPadding();
        }
        private void SetPadding()
        {
            // The enabled padding applies only when the box is enabled and not read-only; every
            // other combination uses the disabled padding.
            int padding = Enabled && !ReadOnly ? XCalendarApp.Native.Droid.LayoutManager.AppointmentFieldPaddingEnabled : XCalendarApp.Native.Droid.LayoutManager.AppointmentFieldPaddingDisabled;
            SetPadding(padding, PaddingTop, padding, PaddingBottom);
        }
        #endregion
        #region Public Methods

        public void SetSingleLineWrapped()
        {
            // SetSingleLine(true) changes the line count and scrolling, so the two calls after it
            // must follow it to let the text wrap onto up to 10 lines instead of scrolling
            // sideways.
            InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextFlagCapSentences;
            SetSingleLine(true);
            SetMaxLines(10);
            SetHorizontallyScrolling(false);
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
                // Removing the background gives the disabled look; padding is recomputed because
                // it depends on Enabled.
                Background = value ? selectorDrawable : null;
                SetPadding();
            }
        }

        public bool ReadOnly
        {
            get
            {
                return readOnly;
            }

            set
            {
                readOnly = value;
                // Without a key listener the text cannot be edited; making it selectable keeps
                // copying possible in read-only mode. Turning it off also turns off clicks and
                // touch focus, so it comes before the key listener is put back.
                SetTextIsSelectable(value);
                if (value)
                {
                    // Only a non-null listener is saved, so setting ReadOnly to true twice does
                    // not overwrite the saved listener with null.
                    if (KeyListener != null)
                    {
                        originalKeyListener = KeyListener;
                        KeyListener = null;
                    }
                }
                else
                {
                    // Restores the saved listener only when no listener is set, so a listener
                    // assigned in the meantime is kept.
                    if (KeyListener == null)
                    {
                        KeyListener = originalKeyListener;
                        FocusableInTouchMode = true;
                    }
                }

                // Same background rule as in Enabled, but driven by ReadOnly; whichever of the two
                // was set last decides the background.
                Background = !value ? selectorDrawable : null;
                SetPadding();
            }
        }

        public override Android.Views.ViewStates Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
                // Handles a GroupLabel that is the direct parent or the grandparent, the latter
                // for a box wrapped in one more layout inside the label; both checks run.
                if (Parent is GroupLabel label)
                {
                    label.Visibility = value;
                }
                if (Parent?.Parent is GroupLabel gLabel2)
                {
                    gLabel2.Visibility = value;
                }
            }
        }
        #endregion
    }
}
