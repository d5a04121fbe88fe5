/*
 * Formats dates for display and rounds date-times to the nearest calendar date.
 */
namespace BraneLin.Apps.Common.DateTimes;

public enum TimeDisplayFormat
{
    Hours24, // 13:15:27
    Hours12AmPm // 1:15:27 PM
}

public static class DateTimeExtensions
{
    public static string ToSemiLongDate(this DateTime dt)
    {
        const string semiLong = "ddd, MMM d yyyy";
        // Uses the current culture, stripping periods some cultures put in abbreviated names.
        return dt.ToString(semiLong).Replace(".", "");
    }

    public static DateTime ToNearestDate(this DateTime dt)
    {
        var dtDate = dt.Date;

        // Only hour 13 or later rounds up, so 12:59 stays on the same day.
        if (dtDate != dt && dt.Hour > 12)
        {
            dtDate = dtDate.AddDays(1);
        }

        return dtDate;
    }
}
