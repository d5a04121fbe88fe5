/*
 * Reports a view's size after each global layout pass. Create attaches a new listener to the
 * view's tree observer; each pass then calls onResize with the view's current width and height in
 * pixels. Errors go to the fatal handler.
 */
using System;
using Android.Views;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Util
{
    public class LayoutListenerAction : Java.Lang.Object, ViewTreeObserver.IOnGlobalLayoutListener
    {
        private View contentView;
        private Action<int, int> onResize;

        public static void Create(View contentView, Action<int, int> onResize)
        {
            // The listener is never removed here, so it fires on every later layout pass of this
            // view tree.
            contentView.ViewTreeObserver.AddOnGlobalLayoutListener(new LayoutListenerAction(contentView, onResize));
        }

        public LayoutListenerAction(View contentView, Action<int, int> onResize)
        {
            this.contentView = contentView;
            this.onResize = onResize;
        }

        public void OnGlobalLayout()
        {
            try
            {
                // Width and height are read at call time; before the first measure they can be 0.
                onResize?.Invoke(contentView.Width, contentView.Height);
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
