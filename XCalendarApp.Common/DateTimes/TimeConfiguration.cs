/*
 * Formats times of day as strings, following the 12- or 24-hour setting in ApplicationSettings.
 * The two private properties rebuild their custom patterns on every read, using the current
 * culture's time separator and reading the setting again. A change of setting therefore applies to
 * the next formatted value. The extension methods lower-case the result, except ToTimeFormat.
 */
using System;
using System.Globalization;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.DateTimes
{
    public static class TimeConfiguration
    {
        private static string TimeFormatStringHH
        {
            get
            {
                // "%:" makes ":" a single custom specifier, so this yields only the culture's time
                // separator, e.g. ":" or ".".
                var separator = DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

                if (ApplicationSettings.Instance.TimeDisplayFormat == BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
                {
                    return @"HH" + separator + @"mm";
                }
                                
                // A single "t" writes just the first letter of the designator, so 14:05 under
                // en-US becomes "02:05p" after ToLower.
                return @"hh" + separator + @"mmt";
            }
        }

        private static string TimeFormatStringH
        {
            get
            {
                var separator = DateTime.Now.ToString("%:", DateTimeFormatInfo.CurrentInfo);

                if (ApplicationSettings.Instance.TimeDisplayFormat == BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
                {
                    return @"H" + separator + @"mm";
                }
                
                // Same as above without the leading zero: 14:05 gives "2:05p".
                return @"h" + separator + @"mmt";
            }
        }

        public static string ToTimeFormatH(this DateTime dt)
        {
            return dt.ToString(TimeFormatStringH).ToLower();
        }

        public static string ToTimeFormatHwithDayName(this DateTime dt)
        {
            return $"{dt.DayOfWeek.GetDayName().ToLower()} {dt.ToString(TimeFormatStringH).ToLower()}";
        }

        public static string ToTimeFormat(this DateTime dt)
        {
            if (ApplicationSettings.Instance.TimeDisplayFormat != BraneLin.Apps.Common.DateTimes.TimeDisplayFormat.Hours24)
            {
                // " tt" adds the full designator with a leading space, and dots are removed, so a
                // designator "p.m." comes out as "pm"; 14:05 under en-US gives "2:05 PM".
                return dt.ToString(@"h:mm") + dt.ToString(" tt").Replace(".", "");
            }

            return dt.ToString(@"H:mm"); 
        }
    }
}
