/*
 * Frame layout that inflates an emoji view into itself and shows a settable emoji string in a text
 * view. Taps on the inner frame are forwarded as a parameterless Click event. Setting the emoji
 * text also toggles a background image, and exceptions from Click handlers go to the global fatal
 * handler.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using AndroidX.Core.Content;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using XCalendarApp.Native.Droid;

namespace Controls
{
    public class EmojiButton : FrameLayout
    {
        /// <summary>
        /// Separate from the view's own EventHandler Click; it is raised with no arguments when the
        /// inner frame is tapped.
        /// </summary>
        public event Action Click;
        private string _emojiText;
        private TextView txtEmoji;
        private ImageView imgEmojiBackground;

        public string EmojiText
        {
            get => _emojiText;
            // Needs Initialize to have run, since it writes to the inflated text view and image
            // view.
            set
            {
                _emojiText = value;
                txtEmoji.Text = _emojiText;
                // The image's visibility follows whether the text is null or empty, mapped by the
                // ToVisibility extension.
                imgEmojiBackground.Visibility = string.IsNullOrEmpty(_emojiText).ToVisibility();
            }
        }

        public EmojiButton(Context context) : base(context)
        {
            Initialize(context);
        }

        public EmojiButton(nint javaReference, global::Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public EmojiButton(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize(context);
        }

        public EmojiButton(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize(context);
        }


        void Initialize(Context context)
        {
            // inflate the layout file which has all the controls
            Inflate(context, Resource.Layout.view_emoji, this);

            FindViewById<FrameLayout>(Resource.Id.frame).Click += Frame_Click;
            txtEmoji = FindViewById<TextView>(Resource.Id.text_emoji);
            imgEmojiBackground = FindViewById<ImageView>(Resource.Id.imgEmojiBackground);
            txtEmoji.SetTextSize(ComplexUnitType.Px, LayoutManager.EmojiSize);
        }

        private void Frame_Click(object sender, System.EventArgs e)
        {
            // Exceptions from subscribers go to the fatal handler rather than propagating into the
            // Android click dispatch.
            try
            {
                Click?.Invoke();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
