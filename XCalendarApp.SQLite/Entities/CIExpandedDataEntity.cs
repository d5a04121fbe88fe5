/*
 * Stores one expanded calendar-item occurrence for range queries by UTC ticks. SetTimes is the
 * write path: it keeps the TZDateTime values and fills the TZ columns and the private tick fields.
 * The tick properties' setters do not write those fields. Instead they rebuild AppStartDateTime
 * and AppEndDateTime from the incoming ticks and the TZ column as it stands at that moment. The
 * string key is persisted under the column name UniqueModelID, and a typed wrapper converts to and
 * from it.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using SQLite;

namespace XCalendarApp.SQLite.Entities;

[Table("CIExpanded_data")]
public class CIExpandedDataEntity : ICalendarItem, ICalendarItemFields
{
    private long startDateTimeUtcTicks;
    private long endDateTimeUtcTicks;

    /// <summary>
    /// Auto-incremented by SQLite, so the value is only meaningful after insert.
    /// </summary>
    [PrimaryKey, AutoIncrement, NotNull]
    public int CIExpandedId { get; set; }

    public string? Subject { get; set; }
    public string? Location { get; set; }
    public bool IsAllDay { get; set; }
    public int? ReminderMinutesBeforeStart { get; set; }
    public int CategoryID { get; set; }
    public CalendarItemType CalendarItemType { get; set; }
    public RsvpType RsvpStatus { get; set; }

    [Indexed]
    public Guid CalendarItemId { get; set; }

    /// <summary>
    /// The column is named UniqueModelID and carries a unique index, so a second row with the same
    /// string fails on insert.
    /// </summary>
    [Indexed(Unique = true), Column(nameof(UniqueModelID))]
    public string? _UniqueModelID { get; set; }


    /// <summary>
    /// Converts on every access: the getter builds a new UniqueModelID from the stored string, and
    /// the setter stores value.ToString().
    /// </summary>
    [Ignore]
    public UniqueModelID UniqueModelID { get => new(_UniqueModelID); set => _UniqueModelID = value.ToString(); }

    [Ignore]
    public TZDateTime TZStartDateTime { get; set; }

    [Ignore]
    public TZDateTime TZEndDateTime { get; set; }

    /// <summary>
    /// Call this to write times; assigning TZStartDateTime or TZEndDateTime alone leaves the tick
    /// fields and TZ columns unchanged.
    /// </summary>
    public void SetTimes(TZDateTime start, TZDateTime end)
    {
        TZStartDateTime = start;
        TZEndDateTime = end;
        UtcDateTime realStart = start.ToUtcDateTime();
        UtcDateTime realEnd = end.ToUtcDateTime();
        // For example, a zero-length item whose start and end convert to the same instant is
        // stored with its end one millisecond after its start.
        if (realStart == realEnd) realEnd = realEnd.AddMilliseconds(1); // avoid DB selects with empty range

        StartDateTimeTZ = start.TimeZoneId;
        startDateTimeUtcTicks = realStart.Ticks;
        EndDateTimeTZ = end.TimeZoneId;
        endDateTimeUtcTicks = realEnd.Ticks;
    }

    public short StartDateTimeTZ { get; set; }
    /// <summary>
    /// The getter returns the field set by SetTimes; the setter only derives AppStartDateTime,
    /// passing flags for StartDateTimeTZ equal to 0 and to -2, so that column must be set first.
    /// </summary>
    public long StartDateTimeUtcTicks { get => startDateTimeUtcTicks; set { AppStartDateTime = new AppDateTime(value, StartDateTimeTZ == 0, StartDateTimeTZ == -2); } }


    public short EndDateTimeTZ { get; set; }
    /// <summary>
    /// Same pattern as the start ticks, and it depends on EndDateTimeTZ in the same way.
    /// </summary>
    public long EndDateTimeUtcTicks { get => endDateTimeUtcTicks; set { AppEndDateTime = new AppDateTime(value, EndDateTimeTZ == 0, EndDateTimeTZ == -2); } }

    [Ignore]
    public AppDateTime AppStartDateTime { get; private set; }

    [Ignore]
    public AppDateTime AppEndDateTime { get; private set; }
}
