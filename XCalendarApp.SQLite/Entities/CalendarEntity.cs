/*
 * Maps one row of the SQLite table Calendar onto ICalendarData. Two optional UTC timestamps are
 * stored as raw tick columns, which nullable wrapper properties convert to and from.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ProviderBase.Data;
using SQLite;
using System.Xml.Serialization;

namespace XCalendarApp.SQLite.Entities;

[Table("Calendar")]
public class CalendarEntity : ICalendarData
{
    [PrimaryKey]
    [NotNull]
    public Guid CalendarID { get; set; }
    /// <summary>
    /// AccountID and ProviderCalendarID together form a unique index, so an account cannot hold the
    /// same provider calendar twice.
    /// </summary>
    [Indexed("AccountCalendarUnique", 1, Unique = true)]
    public Guid AccountID { get; set; }
    /// <summary>
    /// SQLite treats NULLs as distinct in unique indexes, so several rows of one account may have a
    /// null ProviderCalendarID.
    /// </summary>
    [Indexed("AccountCalendarUnique", 2, Unique = true)]
    public string? ProviderCalendarID { get; set; }
    public bool Display { get; set; }
    public int CategoryID { get; set; }
    public string? Name { get; set; }
    public string? TimeZoneID { get; set; }
    public string? SyncState { get; set; }
    public string? ProviderCalendarItemDATA { get; set; }

    /// <summary>
    /// Ignore keeps this out of the table and XmlIgnore keeps it out of XML, so only the tick
    /// column is persisted. Ticks of 0 read as null, and setting null writes 0.
    /// </summary>
    [Ignore]
    [XmlIgnore]
    public UtcDateTime? LastReceiveAttempt { get => LastReceiveAttemptUtcTicks == 0 ? null : new UtcDateTime(LastReceiveAttemptUtcTicks); set => LastReceiveAttemptUtcTicks = value?.Ticks ?? 0; }

    /// <summary>
    /// Backing column for LastReceiveAttempt, where 0 means no attempt is recorded.
    /// </summary>
    public long LastReceiveAttemptUtcTicks { get; set; }

    /// <summary>
    /// Uses the same zero-means-null tick mapping as LastReceiveAttempt, backed by the column
    /// below.
    /// </summary>
    [Ignore]
    [XmlIgnore]
    public UtcDateTime? NextNotificationSubscriptionDateTime { get => NextNotificationSubscriptionDateTimeUtcTicks == 0 ? null : new UtcDateTime(NextNotificationSubscriptionDateTimeUtcTicks); set => NextNotificationSubscriptionDateTimeUtcTicks = value?.Ticks ?? 0; } 

    public long NextNotificationSubscriptionDateTimeUtcTicks { get; set; }

    public int NotificationSubscriptionErrorCount { get; set; }
    public string? NotificationSubscriptionProviderID { get; set; }
    public bool HideOnWidget { get; set; }
}
