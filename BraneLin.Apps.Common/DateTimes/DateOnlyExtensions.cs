/*
 * Converts between DateOnly, DateTime, yyyyMMdd-packed integers and invariant "yyyy-MM-dd"
 * strings. FromIntValue reverses ToInt, and FromDateString reverses ToDateString.
 */
using System.Globalization;

namespace BraneLin.Apps.Common.DateTimes;

public static class DateOnlyExtensions
{
    private const string DateFormatString = "yyyy'-'MM'-'dd";

    /// <summary>
    /// Reads the local clock through DateTime.Today.
    /// </summary>
    public static DateOnly Today
    {
        get
        {
            var today = DateTime.Today;
            return new DateOnly(today.Year, today.Month, today.Day);
        }
    }

    public static DateOnly ToDateOnly(this DateTime dateTime) => new(dateTime.Year, dateTime.Month, dateTime.Day);

    public static DateOnly? ToDateOnly(this int? intValue) => intValue.HasValue ? intValue.Value.ToDateOnly() : null;

    public static DateOnly ToDateOnly(this int intValue) => FromIntValue(intValue);

    /// <summary>
    /// Packs as year*10000 + month*100 + day, so comparing the integers orders them like the dates.
    /// </summary>
    public static int ToInt(this DateOnly dateOnly) => dateOnly.Year * 10000
                                                       + dateOnly.Month * 100
                                                       + dateOnly.Day;

    /// <summary>
    /// Unpacks by division and remainder. Values whose parts are out of range, such as month 13 or
    /// day 0, make the DateOnly constructor throw ArgumentOutOfRangeException.
    /// </summary>
    public static DateOnly FromIntValue(int intVal) => new(intVal / 10000, intVal / 100 % 100, intVal % 100);

    public static DateTime ToDateTime(this DateOnly dateOnly) => new(dateOnly.Year, dateOnly.Month, dateOnly.Day);

    /// <summary>
    /// The input must match the format exactly, or ParseExact throws FormatException.
    /// </summary>
    public static DateOnly FromDateString(this string dateString) => new DateOnly(DateTime.ParseExact(dateString,
        DateFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None));

    public static string? ToDateString(this DateOnly? dateOnly) => dateOnly != null ? ToDateString(dateOnly.Value) : null;

    public static string ToDateString(this DateOnly dateOnly) => dateOnly.ToDateTime().ToString(DateFormatString, CultureInfo.InvariantCulture);
}
