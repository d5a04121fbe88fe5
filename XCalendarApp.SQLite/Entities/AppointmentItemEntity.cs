/*
 * Holds one appointment row for SQLite, with its sync bookkeeping, provider payload and display
 * fields. Start and end come in as TZDateTime values through write-only setters. Each setter
 * splits the value into a timezone-id column and a UTC-ticks column, which are the stored forms.
 */
using PrideTia.Apps.Model.Domain.Sync;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase.Data;
using SQLite;

namespace XCalendarApp.SQLite.Entities;

[Table("AppointmentItem")]
public class AppointmentItemEntity : IAppointmentItemData
{
    [PrimaryKey]
    [NotNull]
    public Guid AppointmentItemID { get; set; }
    public Guid AccountID { get; set; }
    public Guid CalendarID { get; set; }
    [Indexed]
    public string? ProviderItemID { get; set; }
    public SyncOperation SyncOperation { get; set; }
    public AppointmentSyncStatus SyncStatus { get; set; }
    public string? SyncStatusMessage { get; set; }

    public string? ProviderDATA { get; set; }
    public string? ProviderItemLastUpdated { get; set; }
    public int ToBeModifiedOrDeletedOccurencesCount { get; set; }

    public string? Subject { get; set; }
    public string? Location { get; set; }
    public string? OrganizerName { get; set; }
    public RsvpType RsvpStatus { get; set; }
    public bool IsRecurrence { get; set; }
    public string? RespondUrl { get; set; }

    /// <summary>
    /// Has no getter and is marked [Ignore], so it never becomes a column; to read a time back, use
    /// the TZ and UtcTicks columns below.
    /// </summary>
    [Ignore]
    public TZDateTime StartDateTime { set { StartDateTimeTZ = value.TimeZoneId; StartDateTimeUtcTicks = value.ToUtcDateTime().Ticks; } }

    [Ignore]
    public TZDateTime EndDateTime { set { EndDateTimeTZ = value.TimeZoneId; EndDateTimeUtcTicks = value.ToUtcDateTime().Ticks; } }

    public short StartDateTimeTZ { get; set; }
    public long StartDateTimeUtcTicks { get; set; }

    public short EndDateTimeTZ { get; set; }
    public long EndDateTimeUtcTicks { get; set; }
}
