/*
 * Handles the broadcast from the repeating sync alarm by running the app startup hook and then
 * starting a background sync. Unlike the boot receiver, it does not schedule the alarm again.
 */
using Android.Content;
using Android.Icu.Util;
using XCalendarApp.ApplicationControl.BackgroundTasks;
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.ViewModels;

namespace XCalendarApp.Native.Droid.BackgroundTasks
{
    /// <summary>
    /// Target of the repeating sync alarm; each alarm starts a background sync without waiting.
    /// </summary>
    [BroadcastReceiver(Enabled = true, Exported = false)]
    public class StartServiceRequestPublisher : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            DroidAppLifeCycleController.Instance.OnStartup($"StartServiceRequestPublisher.OnReceive");
            try
            {
                // Both arguments are null, as in the boot receiver, and the sync is started
                // without awaiting it.
                DroidAppLifeCycleController.Instance.RunSyncInBackgroundNoWait(null, null); 
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }


        }
    }
}
