/*
 * Shows reminder notifications when a scheduled alarm broadcast arrives. OnReceive reads the
 * calendar item id from the last segment of the intent's data URI, looks the item up through the
 * mediator and, if it still exists, posts a notification. Notify skips everything when
 * notifications are disabled, wakes a sleeping screen, then posts under the item's id as the tag
 * with id 0. The public BuildNotification is also used to rebuild posts that are already showing,
 * so a re-post with the same tag and id replaces the old one. The reminder channel is created on
 * first use on API 26 and later.
 */
using System;
using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Media;
using Android.OS;
using AndroidX.Core.Content;
using AndroidX.Core.App;
using PrideTia.Apps.Common;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Droid.Extensions;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Common;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Model;
using XCalendarApp.ViewModels.ReminderNotifications;

namespace XCalendarApp.Native.Droid.ReminderNotifications
{
    [BroadcastReceiver(Enabled =  true, Exported=false)]
    public class ReminderNotificationPublisher : BroadcastReceiver
    {
        private const string ReminderChannelID = "biz.branelin.dallalin.android.notificationchannel.reminders";
        public override void OnReceive(Context context, Intent intent)
        {
            DroidAppLifeCycleController.Instance.OnStartup("ReminderNotificationPublisher.OnReceive");
            try
            {
                // The alarm's data URI carries the item id as its path, so the last segment holds
                // the id.
                UniqueModelID uniqueModelID = new UniqueModelID(intent.Data.LastPathSegment);
                IMediator mediator = XDependencyService.Get<IMediator>();
                CalendarItemFromExpandedQuery query = new CalendarItemFromExpandedQuery(uniqueModelID);
                ICalendarItem calendarItem = mediator.Send<CalendarItemFromExpandedQuery, ICalendarItem>(query);
                // sometimes this method is entered more than once (when down to the wire) and it was crashing because this ICalendarItem was null
                if (calendarItem is object)
                {
                    Notify(calendarItem);
                }
            }
            catch(System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        private void WakeUpPhone()
        {
            try
            {
                // The wake locks are only taken when the screen is off.
                var pm = (PowerManager)Application.Context.GetSystemService(Android.Content.Context.PowerService);
                if (!pm.IsInteractive)
                {
                    var unlockScreenWakeLock = pm.NewWakeLock(WakeLockFlags.ScreenBright | WakeLockFlags.AcquireCausesWakeup, "MyLock");
                    var unlockCpuWakeLock = pm.NewWakeLock(WakeLockFlags.Partial, "MyCpuLock");
                    // Both locks time out after 10 * 1000 = 10,000 ms, so they release themselves
                    // without a matching Release call.
                    unlockScreenWakeLock.Acquire(10 * 1000);
                    unlockCpuWakeLock.Acquire(10 * 1000);
                }
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);
            }
        }

        private void Notify(ICalendarItem calendarItem)
        {
            using (NotificationManager notificationManager = Application.Context.GetSystemService(Context.NotificationService) as NotificationManager)
            {
                // On API 24 and later a user who turned off the app's notifications gets neither a
                // wake-up nor a post.
                if ((int)Build.VERSION.SdkInt >= 24 && !notificationManager.AreNotificationsEnabled())
                {
                    return;
                }

                WakeUpPhone();

                Notification notification = BuildNotification(notificationManager, calendarItem);

                // The tag is the item's id and the numeric id is always 0, so each item has at
                // most one reminder showing and a second post for it replaces the first.
                notificationManager.Notify(calendarItem.UniqueModelID.ToString(), 0, notification);
            }
        }

        /// <summary>
        /// Builds the notification from the item's text view model; the current UTC time goes into
        /// the date-time-location line, and the item's start time becomes the notification
        /// timestamp.
        /// </summary>
        public static Notification BuildNotification(NotificationManager notificationManager, ICalendarItem calendarItem)
        {
            UtcDateTime utcNow = UtcDateTime.Now;
            ReminderNotificationTextVM vm = new ReminderNotificationTextVM(calendarItem);
            DallaLinAnalytics.TrackView("ReminderNotificationTextVM");
            return BuildNotification(notificationManager, vm.GetSubjectLine(), vm.GetDateTimeLocationLine(utcNow), calendarItem.UniqueModelID, calendarItem.AppStartDateTime.ToUtcDateTime());
        }

        private static Notification BuildNotification(NotificationManager notificationManager, string title, string content, UniqueModelID uniqueModelId, UtcDateTime when)
        {
            Intent intentTap = new Intent(Application.Context, typeof(MainActivity));
            // Tapping opens MainActivity with an open-appointment URI for this item.
            Android.Net.Uri dataUri = PrideTia.Apps.Common.XUri.CreateOpenAppointmentUri(uniqueModelId.ToString()).ToPlatformUri();
            intentTap.SetData(dataUri);

            // Request code 0 is shared, but Android tells pending intents apart by their data URI,
            // so each item keeps its own tap target.
            PendingIntent contentIntent = PendingIntent.GetActivity(Application.Context, 0, intentTap, PendingIntentFlags.Immutable);

            using (Notification.Builder builder = GetNotificationBuilder(notificationManager, when))
            {
                builder
                .SetContentIntent(contentIntent)
                .SetContentTitle(title)
                .SetContentText(content);

                return builder.Build();
            }
        }

        private static Notification.Builder GetNotificationBuilder(NotificationManager notificationManager, UtcDateTime when)
        {
            Notification.Builder builder = null;

            // Vibration pattern in milliseconds: wait 1 s, vibrate 1 s, then pause 1 s.
            var pattern = new long[] { 1000, 1000, 1000 };
            var alarmUri = RingtoneManager.GetDefaultUri(RingtoneType.Notification);

            if ((int)Build.VERSION.SdkInt >= 26)
            {
                // Android fixes a channel's sound, vibration and lights once it exists, so these
                // settings apply only when the channel is first created.
                var notificationChannel = notificationManager.GetNotificationChannel(ReminderChannelID);
                if (notificationChannel is null)
                {
                    NotificationImportance importance = NotificationImportance.High;
                    string name = Localizer.GetString("DallaLinReminders");

                    notificationChannel = new NotificationChannel(ReminderChannelID, name, importance);
                    notificationChannel.EnableVibration(true);
                    notificationChannel.LockscreenVisibility = NotificationVisibility.Public;
                    notificationChannel.EnableLights(true);
                    notificationChannel.SetVibrationPattern(pattern);
                    notificationChannel.LightColor = ColorHelper.DallaLinBlue.ToArgb();
                    notificationChannel.EnableLights(true);
                    notificationChannel.SetSound(alarmUri, null);
                    notificationManager.CreateNotificationChannel(notificationChannel);
                }
                // On API 26 and later the channel, not the builder, supplies importance, sound,
                // vibration and lights.
                builder = new Notification.Builder(Application.Context, notificationChannel.Id);
            }
            else
            {
                // Before API 26 the same alert behaviour is set on the builder, with lights 1000
                // ms on and 1000 ms off.
                builder = new Notification.Builder(Application.Context);
                builder.SetDefaults(NotificationDefaults.Vibrate | NotificationDefaults.Sound)
                .SetPriority((int)NotificationPriority.High)
                .SetVibrate(pattern)
                .SetLights(ColorHelper.DallaLinBlue.ToArgb(), 1000, 1000);
            }

            if ((int)Build.VERSION.SdkInt >= 21) 
            {
                builder.SetCategory("event")
                .SetColor(ColorHelper.DallaLinBlue.ToArgb());

                // Private visibility hides the reminder's content on a secure lock screen when the
                // user marks notification data as sensitive.
                if (ApplicationSettings.Instance.NotificationDataIsSensitive)
                {
                    builder.SetVisibility(NotificationVisibility.Private);
                }
                else
                {
                    builder.SetVisibility(NotificationVisibility.Public);
                }
            }

            builder.SetSmallIcon(Resource.Drawable.ic_onenote_notification);
            // The timestamp is milliseconds since the Unix epoch, as SetWhen expects.
            long timestamp = DateTimeExtensions.ToTimeStamp(when);
            builder.SetWhen(timestamp);
            builder.SetShowWhen(true);
            // Shows a running timer counted from the item's start time instead of a fixed clock
            // time.
            builder.SetUsesChronometer(true);
            builder.SetAutoCancel(false);
            // The notification stays after a tap, and a re-post under the same tag and id does not
            // sound or vibrate again.
            builder.SetOnlyAlertOnce(true);

            // The launcher mipmap is cast to BitmapDrawable to get its bitmap for the large icon.
            using (BitmapDrawable icon = ContextCompat.GetDrawable(Application.Context, Resource.Mipmap.ic_launcher) as BitmapDrawable)
            {
                builder.SetLargeIcon(icon.Bitmap);
            }

            return builder;
        }
    }
}
