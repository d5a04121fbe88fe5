/*
 * DateTime and DayOfWeek helpers for the calendar: serialization to RFC 3339 text and Unix
 * seconds, walking to week boundaries and numbering weeks by the first and last weekday in
 * ApplicationSettings, and culture-aware formatting through CurrentCulture and Localizer. Week
 * numbers choose one of three calculations by the configured first weekday; each moves the early
 * days of a week three days later before asking the invariant Gregorian calendar for the week
 * under CalendarWeekRule.FirstFourDayWeek.
 */
using System;
using System.Globalization;
using System.Xml;

using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Extensions
{
    /// <summary>
    /// Wrapper class for all the DateTime extension functions.
    /// </summary>
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Unspecified is serialized exactly like Local, so XmlConvert treats it as local time and
        /// appends the device's current UTC offset.
        /// </summary>
        public static string ToRfc3339String(this DateTime dateTime)
        {
            switch (dateTime.Kind)
            {
                case DateTimeKind.Local:
		            return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Local);
	            case DateTimeKind.Unspecified:
                    return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Local);
	            case DateTimeKind.Utc:
		            return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Utc);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Converts to UTC first, so the result ends in Z; ToUniversalTime treats an Unspecified
        /// value as local time.
        /// </summary>
        public static string ToUtcString(this DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToRfc3339String();
        }

        public static long ToUnixTimestamp(this DateTime dateTime)
        {
            // The epoch is built with Unspecified kind, and subtraction ignores Kind, so it acts
            // as UTC midnight; the cast truncates toward zero, dropping fractional seconds.
            return (long)(dateTime.ToUniversalTime().Subtract(new DateTime(1970, 1, 1))).TotalSeconds;
        }

        /// <summary>
        /// Drops the time of day, and the result's Kind is Unspecified whatever the input's was.
        /// </summary>
        public static DateTime GetFirstDayOfMonth(this DateTime dt)
        {
            return new DateTime(dt.Year, dt.Month, 1);
        }

        /// <summary>
        /// Walks back one day at a time, at most six steps, keeping the time of day and Kind; a
        /// Thursday with a Monday start takes three steps, and a date already on that weekday is
        /// returned unchanged.
        /// </summary>
        public static DateTime GetFirstDayOfWeek(this DateTime dt, DayOfWeek dayOfWeek)
        {
            while (dt.DayOfWeek != dayOfWeek)
            {
                dt = dt.AddDays(-1);
            }

            return dt;
        }

        public static DateTime GetFirstDayOfWeek(this DateTime dt)
        {
            // Uses the first weekday configured in ApplicationSettings.
            return dt.GetFirstDayOfWeek(ApplicationSettings.Instance.FirstDayOfWeek);
        }

        /// <summary>
        /// Mirror of GetFirstDayOfWeek: walks forward to the configured last weekday, returning the
        /// date unchanged when it already falls on that day.
        /// </summary>
        public static DateTime GetLastDayOfWeek(this DateTime dt)
        {
            while (dt.DayOfWeek != ApplicationSettings.Instance.LastDayOfWeek)
            {
                dt = dt.AddDays(1);
            }

            return dt;
        }

        /// <summary>
        /// Only Monday, Sunday and Saturday starts are supported; any other configured first
        /// weekday throws ArgumentException.
        /// </summary>
        public static int GetWeekNumber(this DateTime dt)
        {
            switch (ApplicationSettings.Instance.FirstDayOfWeek)
            {
                case DayOfWeek.Monday:
                    return GetIso8601WeekOfYear(dt);
                case DayOfWeek.Sunday:
                    return GetIso8601WeekOfYearSunday(dt);
                case DayOfWeek.Saturday:
                    return GetWeekOfYearSaturday(dt);
                default:
                    throw new ArgumentException();
            }
        }

        /// <summary>
        /// This presumes that weeks start with Monday.
        /// Week 1 is the 1st week of the year with a Thursday in it.
        /// </summary>
        public static int GetIso8601WeekOfYear(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            // Monday to Wednesday move three days later, to Thursday, Friday or Saturday of the
            // same week, on or after the Thursday that decides which year an ISO week belongs to;
            // otherwise a late-December Monday whose week belongs to the next year would be
            // counted as week 53 instead of 1.
            if ((day >= DayOfWeek.Monday) && (day <= DayOfWeek.Wednesday))
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Monday);
        }

        /// <summary>
        /// This presumes that weeks start with Sunday.
        /// </summary>
        public static int GetIso8601WeekOfYearSunday(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            // Same idea for Sunday-start weeks: Sunday to Tuesday move to Wednesday to Friday of
            // the same week, on or after Wednesday, its fourth day.
            if ((day >= DayOfWeek.Sunday) && (day <= DayOfWeek.Tuesday))
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Sunday);
        }

        /// <summary>
        /// This presumes that weeks start with Saturday.
        /// </summary>
        public static int GetWeekOfYearSaturday(DateTime time)
        {
            DayOfWeek day = CultureInfo.InvariantCulture.Calendar.GetDayOfWeek(time);
            // Saturday-start weeks: Saturday, Sunday and Monday move to Tuesday, Wednesday and
            // Thursday of the same week, on or after Tuesday, its fourth day.
            if (day == DayOfWeek.Saturday || ((day >= DayOfWeek.Sunday) && (day <= DayOfWeek.Monday)))
            {
                time = time.AddDays(3);
            }

            return CultureInfo.InvariantCulture.Calendar.GetWeekOfYear(time, CalendarWeekRule.FirstFourDayWeek, DayOfWeek.Saturday);
        }

        public static string GetDayName(this DayOfWeek day)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(day);
        }

        public static string GetMonthName(this int month)
        {
            // month is 1-based; DateTimeFormatInfo throws for values outside 1 to 13.
            return CultureInfo.CurrentCulture.DateTimeFormat.GetMonthName(month);
        }

        public static string GetMonthAbbreviation(this int month)
        {
            return CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedMonthName(month);
        }

        /// <summary>
        /// Depends on Kind: a Local value comes back unchanged, while an Unspecified one is treated
        /// as UTC and shifted.
        /// </summary>
        public static DateTime ToLocalTimeZone(this DateTime utcDateTime)
        {
            return utcDateTime.ToLocalTime();
        }

        public static string ToApplicationDayAndMonth(this DateTime dt)
        {
            // Picks '/' if the culture's short date pattern contains it, otherwise '-'; in a
            // custom format a '/' is itself replaced by the culture's date separator when
            // formatted.
            string seperator = CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern.Contains("/") ? "/" : "-";
            var dayBeforeMonth = Localization.Localizer.IsDayBeforeMonthInFormat();

            // For day 5 of month 3, day-first order gives "5/3" and month-first gives "3/5";
            // single-letter tokens drop leading zeros.
            string format = dayBeforeMonth ? "d" + seperator + "M" : "M" + seperator + "d";
            return dt.ToString(format);
        }

        public static string ToApplicationShortDate(this DateTime dt)
        {
            return dt.ToString(CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static string ToApplicationShortDateWithDay(this DateTime dt)
        {
            // "dddd" prefixes the full day name in the current culture, followed by the short
            // date.
            return dt.ToString("dddd " + CultureInfo.CurrentCulture.DateTimeFormat.ShortDatePattern);
        }

        public static string ToApplicationLongDateWithDay(this DateTime dt)
        {
            // The long date is rendered and its first character upper-cased, since in some
            // cultures it begins with a lower-case day or month name.
            var val = dt.ToString(CultureInfo.CurrentCulture.DateTimeFormat.LongDatePattern);
            // now convert first letter from the string to upper case.
            return val[0].ToString().ToUpper() + val.Substring(1, val.Length - 1);
        }

        public static string ToLongDateShortTime(this DateTime dt)
        {
            // "f" is the current culture's full date followed by its short time.
            return dt.ToString("f");
        }

        public static string ToSemiLongDate(this DateTime dt)
        {
            // Day and month abbreviations come from the current culture; every '.' in the result
            // is removed, for example a period ending an abbreviated name.
            var format = "ddd, MMM d yyyy";
            return dt.ToString(format).Replace(".", "");
        }

        public static bool IsWholeDay(this DateTime dt)
        {
            // True only at exact midnight; a single tick past midnight makes it false.
            return dt.Date == dt;
        }

        public static DateTime SetKind(this DateTime dt, DateTimeKind kind)
        {
            // Keeps the ticks unchanged and only relabels Kind, unlike ToLocalTime or
            // ToUniversalTime, which shift the clock time.
            return new DateTime(dt.Ticks, kind);
        }
    }
}
