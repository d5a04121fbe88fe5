/*
 * One reminder to show: its id, event start and reminder times in UTC, text, link, optional expiry
 * time, and a flag for sensitive content.
 */
namespace PrideTia.Apps.Model.Reminders;

public class ReminderNotification
{
  public string ReminderId { get; set; }

  public DateTime StartDateTimeUtc { get; set; }

  public DateTime ReminderDateTimeUtc { get; set; }

  public string Title { get; set; }

  public string Content { get; set; }

  public Uri Uri { get; set; }

  public DateTime? ReminderExpiredDateTimeUtc { get; set; }

  public bool DataIsSensitive { get; set; }
}
