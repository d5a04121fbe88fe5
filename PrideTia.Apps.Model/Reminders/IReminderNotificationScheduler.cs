/*
 * Contract for handing over a batch of reminder notifications to be scheduled asynchronously.
 */
namespace PrideTia.Apps.Model.Reminders;

public interface IReminderNotificationScheduler
{
  Task Schedule(List<ReminderNotification> reminderNotifications);
}
