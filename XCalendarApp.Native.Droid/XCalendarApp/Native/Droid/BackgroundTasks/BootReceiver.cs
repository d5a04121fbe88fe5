/*
 * Runs once the device reports that boot has completed. It performs the app's startup step, asks
 * the BackgroundSyncTaskScheduler to schedule recurring sync, then starts a background sync
 * without waiting for it. Any exception raised while scheduling or starting the sync goes to the
 * global unexpected-error handler instead of escaping the receiver.
 */
using Android.App;
using Android.Content;
using XCalendarApp.ApplicationControl.BackgroundTasks;
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Settings;
using PrideTia.Apps.ViewModels;
using BraneLin.Apps.Common.DependencyServices;

namespace XCalendarApp.Native.Droid.BackgroundTasks
{
    [BroadcastReceiver(Enabled = true, Exported = false)]
    [IntentFilter(new[] { Intent.ActionBootCompleted })]
    public class BootReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // Startup runs before the try block, so a failure here is not caught by the handler
            // below.
            DroidAppLifeCycleController.Instance.OnStartup($"BootReceiver.OnReceive");
            try
            {
                Logger.LogDebug(Module.Synchronisation, "Scheduling and syncing at boot");
                XDependencyService.Get<BackgroundSyncTaskScheduler>().ScheduleSyncTask();
                DroidAppLifeCycleController.Instance.RunSyncInBackgroundNoWait(null, null);
                
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }

        }
    }
}
