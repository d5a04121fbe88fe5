/*
 * Non-exported receiver that, on any broadcast it gets, runs the startup hook and then
 * WidgetUpdateService.Execute, sending any exception to the global handler.
 */
using System;
using Android.Content;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels;

namespace XCalendarApp.Native.Droid.Widgets
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class WidgetAlarmReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            DroidAppLifeCycleController.Instance.OnStartup("WidgetAlarmReceiver.OnReceive");

            try { WidgetUpdateService.Execute(); }
            catch(System.Exception ex) { GlobalExceptionHandler.HandleUnexpectedError(ex); }
        }
    }
}
