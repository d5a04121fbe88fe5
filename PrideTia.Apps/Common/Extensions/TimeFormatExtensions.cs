/*
 * Formats times of day as text, choosing a 12- or 24-hour pattern from a display setting held by a
 * settings service that is looked up on first use.
 */
using System.Globalization;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Types;

namespace PrideTia.Apps.Common.Extensions;

public static class TimeFormatExtensions
{
    /// <summary>
    /// Resolved once, then reused; the format itself is read from it anew on every call.
    /// </summary>
    private static readonly Lazy<ICommonApplicationSettings> _commonApplicationSettings =
        new Lazy<ICommonApplicationSettings>(() => XDependencyService.Get<ICommonApplicationSettings>());

    private static TimeDisplayFormat CurrentTimeDisplayFormat => _commonApplicationSettings.Value.TimeDisplayFormat;

    // Between the hour and the minutes is the time separator
    private static string TimeFormatStringH
    {
        get
        {
            // The % turns the lone ':' into a valid custom format, giving just the current
            // culture's time separator.
            string separator = DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

            if (CurrentTimeDisplayFormat == TimeDisplayFormat.Hours24)
            {
                // e.g. H:mm
                return "H" + separator + "mm";
            }

            // e.g. h:mmt
            return "h" + separator + "mm" + "t";
        }
    }

    public static string ToTimeFormatH(this DateTime dt)
    {
        // In 12-hour mode 't' keeps only the designator's first letter, so 14:05 in an English
        // culture gives "2:05p".
        return dt.ToString(TimeFormatStringH).ToLower();
    }

    public static string ToTimeFormatHwithDayName(this DateTime dt)
    {
        return dt.DayOfWeek.GetDayName().ToLower() +
               " " +
               dt.ToString(TimeFormatStringH).ToLower();
    }

    public static string ToTimeFormat(this DateTime dt)
    {
        // Anything but Hours24 gives the 12-hour form; dots are stripped from the designator, so
        // "p.m." becomes "pm".
        if (CurrentTimeDisplayFormat != TimeDisplayFormat.Hours24)
        {
            // e.g. h:mm PM
            return
                dt.ToString("h:mm") +
                dt.ToString(" tt").Replace(".", "");
        }

        // e.g. H:mm
        return dt.ToString("H:mm");
    }

    public static string ToTimeFormat(this TimeOnly time)
    {
        if (CurrentTimeDisplayFormat != TimeDisplayFormat.Hours24)
        {
            // e.g. h:mm PM
            return
                time.ToString("h:mm") +
                time.ToString(" tt").Replace(".", "");
        }

        // e.g. H:mm
        return time.ToString("H:mm");
    }
}
