/*
 * Runs an optional action before each draw of the view tree it is registered on; errors go to the
 * fatal handler.
 */
using System;
using Android.Views;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Util
{
    public class PreDrawListenerAction : Java.Lang.Object, ViewTreeObserver.IOnPreDrawListener
    {
        public Action Action { get; set; }

        public bool OnPreDraw()
        {
            try
            {
                Action?.Invoke();
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }

            // Returning false cancels the current draw pass, so the frame is skipped each time
            // this runs.
            return false;
        }
    }
}
