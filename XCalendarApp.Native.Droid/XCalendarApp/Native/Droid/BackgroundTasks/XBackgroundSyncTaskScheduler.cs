/*
 * Schedules and cancels a repeating inexact alarm that broadcasts to StartServiceRequestPublisher.
 * Both methods build an equal PendingIntent, so a cancel matches the alarm that was set earlier.
 */
using Android.Content;
using Android.Icu.Util;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using Android.App;
using System;
using Android.OS;
using XCalendarApp.Native.Droid.BackgroundTasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Settings;
using Android.Net;

namespace XCalendarApp.Native.Droid.BackgroundTasks
{
    public class XBackgroundSyncTaskScheduler : IXBackgroundSyncTaskScheduler
    {
        public void ScheduleSyncTask(int syncIntervalInMinutes)
        {
            using (var am = Application.Context.GetSystemService(Context.AlarmService) as AlarmManager)
            {
                var pi = GetPendingIntent();
                // Converts minutes to milliseconds: 15 minutes gives 1000 * 60 * 15 = 900000 ms.
                // The first alarm fires one interval after the current elapsed time.
                var interval = 1000 * 60 * syncIntervalInMinutes;
                var firstRunTime = SystemClock.ElapsedRealtime() + interval;
                // ElapsedRealtime alarms do not wake a sleeping device, so delivery waits until
                // the device is awake.
                am.SetInexactRepeating(AlarmType.ElapsedRealtime, firstRunTime, interval, pi);
            }
        }

        public void UnscheduleSyncTask()
        {
            using (var am = Application.Context.GetSystemService(Context.AlarmService) as AlarmManager)
            {
                var pi = GetPendingIntent();
                am.Cancel(pi);
            }
        }

        private static PendingIntent GetPendingIntent()
        {
            var intent = new Intent(Application.Context, typeof(StartServiceRequestPublisher));
            // The intent's data takes part in intent matching, so cancelling finds the alarm only
            // if it uses this same URI.
            var uri = new Android.Net.Uri.Builder().Scheme("biz.branelin.synctask.alarm").Build();
            intent.SetData(uri);
            var pi = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentFlags.Immutable | PendingIntentFlags.CancelCurrent);
            return pi;
        }
    }
}
