/*
 * Adapts a .NET Action to Android's PopupWindow dismiss listener, which requires a
 * Java.Lang.Object subclass. The action may be null, and any exception it throws goes to the fatal
 * error handler.
 */
using System;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Java.Lang;

namespace XCalendarApp.Native.Droid.Util
{
    public class DismissListenerAction : Java.Lang.Object, PopupWindow.IOnDismissListener
    {
        private Action onDismiss;

        public DismissListenerAction(Action onDismiss)
        {
            this.onDismiss = onDismiss;
        }

        public void OnDismiss()
        {
            try
            {
                onDismiss?.Invoke();
            }
            catch (System.Exception ex)
            {
                // A failure inside the callback is treated as fatal, not merely logged as
                // unexpected.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
