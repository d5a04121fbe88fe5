using System.Collections.Generic;
using System.Linq;
using Android.App;
using Android.Content;
using Android.OS;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Mediator;
using System.Threading.Tasks;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.ApplicationControl.Extensions;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.Native.Droid.ReminderNotifications
{
    /// <summary>
    /// Schedules exact alarms for upcoming reminders and refreshes reminder notifications already
    /// on screen.
    /// </summary>
    public class XReminderNotificationScheduler : IXReminderNotificationScheduler
    {
        private readonly IMediator _mediator;
        public XReminderNotificationScheduler(IMediator mediator)
        {
            _mediator = mediator;
        }

        public async Task Schedule(List<ICalendarItem> notificationAppointments)
        {
            AlarmManager alarmManager = (AlarmManager)Application.Context.GetSystemService(Android.Content.Context.AlarmService);
            UtcDateTime utcNow = UtcDateTime.Now;

            // Keeps only future reminder times, earliest first, capped at 100 alarms; later
            // reminders must wait for a later call to Schedule.
            foreach((ICalendarItem Appointment, UtcDateTime? ReminderTime) appointmentRemindOn in notificationAppointments
                .Select(a => (Appointment: a, ReminderTime: a.ReminderTime()))
                .Where(a => a.ReminderTime != null && a.ReminderTime > utcNow)
                .OrderBy(a => a.ReminderTime).Take(100).ToList())
            {
                SetAlarm(alarmManager,  appointmentRemindOn.Appointment, appointmentRemindOn.ReminderTime.Value);
            }

            // Runs after the alarms are set, even when no alarm was set.
            UpdateCurrentActiveReminders();
        }

        private void SetAlarm(AlarmManager alarmManager, ICalendarItem appointment, UtcDateTime reminderTime)
        {
            Intent intent = new Intent(Application.Context, typeof(ReminderNotificationPublisher));
            var builder = new Android.Net.Uri.Builder();
            // The URI makes each item's intent distinct, so separate PendingIntents exist per item
            // despite the shared request code 0; the path is read back in OnReceive.
            builder.Scheme("biz.branelin.appointment.alarm");
            builder.Path(appointment.UniqueModelID.ToString());
            var dataUri = builder.Build();
            intent.SetData(dataUri);

            // UpdateCurrent means rescheduling the same item replaces its alarm instead of adding
            // a second one.
            PendingIntent pendingIntent = PendingIntent.GetBroadcast(Application.Context, 0, intent, PendingIntentFlags.UpdateCurrent | PendingIntentFlags.Immutable);

            alarmManager.SetExact(reminderTime, pendingIntent, true);
        }

        /// <summary>
        /// Updates the currently notification events. This is called when an alarm is scheduled so we know any alarms w/ notifications
        /// chaning will cause an updateto current events.
        ///
        /// This is really needed because we can only everschedule notifications for x time in advance, and also what if there is a new event happening in 10 minutes
        /// and you have one happening in 30 min already scheduled, then the order of those notification well be off, so this method is meant to fix that.  There isn't a 
        /// best case, but this is ok/
        /// </summary>
        private void UpdateCurrentActiveReminders()
        {
            // GetActiveNotifications requires API 23; on older versions, notifications already
            // shown are left as they are.
            if ((int)Build.VERSION.SdkInt >= 23)
            {
                using (var notificationManager = Android.App.Application.Context.GetSystemService(Android.Content.Context.NotificationService) as NotificationManager)
                {
                    foreach (var activeNotification in notificationManager.GetActiveNotifications())
                    {
                        var tag = activeNotification.Tag;
                        var id = activeNotification.Id;
                        // Tags starting with "ranker_group" are skipped; every other tag is parsed
                        // as a unique model ID, so other notifications with tags would be misread
                        // here.
                        if (!tag.ToLower().StartsWith("ranker_group"))
                        {
                            var uniqueModelId = new UniqueModelID(tag);
                            var appointment = _mediator.Send<GetCalendarItemQuery, ICalendarItem>(new GetCalendarItemQuery() { UniqueModelID = uniqueModelId });

                            // Items that were deleted or have already ended are removed; the rest
                            // are re-posted under the same tag and id, which updates them in
                            // place.
                            if(appointment is null || AppDateTime.Now > appointment.AppEndDateTime)
                            {
                                notificationManager.Cancel(tag, id);
                            }
                            else
                            {
                                var notif = ReminderNotificationPublisher.BuildNotification(notificationManager, appointment);
                                notificationManager.Notify(tag, id, notif);
                            }
                        }
                    }
                }
            }
        }
    }
}
