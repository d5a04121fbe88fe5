/*
 * Looks up reminder notifications, either for a given UTC time or a single one by its id.
 */
namespace PrideTia.Apps.Model.Reminders;

public interface IReminderNotificationService
{
  List<ReminderNotification> GetReminders(DateTime utcNow);

  ReminderNotification GetReminder(string reminderId);
}
