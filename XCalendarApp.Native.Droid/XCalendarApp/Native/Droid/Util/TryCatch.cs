using System;
using BraneLin.Apps.Common.ExceptionHandling;

namespace XCalendarApp.Native.Droid.Util
{
    /// <summary>
    /// Runs view code the way the view event handlers do: an exception goes to the global
    /// handler as fatal.
    /// </summary>
    public static class TryCatch
    {
        public static void Run(Action action)
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
