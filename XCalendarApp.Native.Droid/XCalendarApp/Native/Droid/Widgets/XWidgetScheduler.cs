/*
 * Refreshes the agenda and month widgets immediately, then sets exact alarms for upcoming update
 * moments from AgendaWidgetVM. Each alarm broadcasts to WidgetAlarmReceiver. Schedule stores the
 * AlarmManager in a field that SetAlarm reads and disposes it once all alarms are set.
 */
using Android.Content;
using Android.App;
using Android.Net;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using BraneLin.Apps.Common.ExceptionHandling;
using System;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Widgets;

namespace XCalendarApp.Native.Droid.Widgets
{
    public class XWidgetScheduler : IXWidgetScheduler
    {
        /// <summary>
        /// Shared with SetAlarm and assigned only in Schedule, so SetAlarm depends on Schedule
        /// having set it first.
        /// </summary>
        AlarmManager? alarmManager;

        public void Schedule()
        {
            var agendaWidgetUpdater = new AgendaWidgetUpdater();
            agendaWidgetUpdater.Update();

            var monthWidgetUpdater = new MonthWidgetUpdater();
            monthWidgetUpdater.Update();

            // The as cast leaves null if the service is not an AlarmManager.
            this.alarmManager = Android.App.Application.Context.GetSystemService(Context.AlarmService) as AlarmManager;
            var alarmManager = this.alarmManager;
            try
            {
                var aw = new AgendaWidgetVM();
                // Three moments are requested, and each one gets its own alarm.
                var moments = aw.GenerateUpdateMoments(3);
                foreach (var dtAlarm in moments)
                {
                    this.SetAlarm(dtAlarm);
                }
            }
            finally
            {
                // Disposal runs even if an alarm fails, but the field keeps referring to the
                // disposed manager.
                alarmManager?.Dispose();
            }
        }

        private void SetAlarm(XCalendarApp.Common.Timezones.DateTimes.UtcDateTime dtAlarm)
        {
            var intent = new Intent(Application.Context, typeof(WidgetAlarmReceiver));

            //Specifying a data URI to ensure that the intent is unique
            var builder = new Android.Net.Uri.Builder();
            // The fixed scheme plus a path holding the alarm time gives each time its own data
            // URI. Intents with different data do not match, so alarms sharing request code 0 stay
            // separate.
            builder.Scheme("biz.branelin.widget.update");

            builder.Path(dtAlarm.ToRfc3339String());
            var uri = builder.Build();
            intent.SetData(uri);

            // UpdateCurrent makes scheduling the same time again reuse and update the matching
            // pending intent instead of creating a second one.
            var pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);//Only need pendingIntent to be unique.  if the time, DTSTART, differs, we have a unique URI in the Intent.

            alarmManager.SetExact(dtAlarm, pendingIntent, false);
        }

    }
}
