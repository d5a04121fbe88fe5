/*
 * Contract for turning a reminder into an Android Notification, with the NotificationManager
 * supplied by the caller.
 */
using Android.App;
using PrideTia.Apps.Model.Reminders;

namespace PrideTia.Apps.Native.Droid.ReminderNotifications;

public interface IReminderNotificationBuilder
{
    Notification BuildNotification(NotificationManager notificationManager, ReminderNotification reminderNotification);
}
