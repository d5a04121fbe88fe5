/*
 * Raises a parameterless ScrollChange event whenever the RecyclerView reports a scroll; errors in
 * handlers go to the fatal handler.
 */
using System;
using AndroidX.RecyclerView.Widget;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Util
{
    public class RecyclerScrollListener : RecyclerView.OnScrollListener
    {
        public event Action ScrollChange;

        public override void OnScrolled(RecyclerView recyclerView, int dx, int dy)
        {
            // Android also calls OnScrolled with dx and dy both 0 after a layout changes the
            // visible range, so handlers run then as well.
            base.OnScrolled(recyclerView, dx, dy);

            try
            {
                ScrollChange?.Invoke();
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
