/*
 * Turns UTC times into integer day keys, rounding down or up to whole days.
 */
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.SQLite.Extensions;

public static class UtcDateTimeExtensions
{
    public static int ToLowerUtcInt(this UtcDateTime utc)
    {
        UtcDateTime lower = utc.Date;
        return ToUtcInt(lower);
    }

    /// <summary>
    /// Rounds up to the next day unless the time is exactly midnight; 10:00 on day d gives d+1, and
    /// 00:00 on day d gives d.
    /// </summary>
    public static int ToUpperUtcInt(this UtcDateTime utc)
    {        
        UtcDateTime upper = utc.Date;
        if (utc > upper) upper = upper.AddDays(1);
        return ToUtcInt(upper);
    }

    private static int ToUtcInt(UtcDateTime dt)
    {
        // Gives year*10000 + month*100 + day; month and day each fit in two digits, so integer
        // order matches date order.
        return dt.Year * 10000 + dt.Month * 100 + dt.Day;
    }
}
