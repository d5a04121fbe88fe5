/*
 * Converts TimeOnly to and from DateTime, a packed HHmmss integer and HH:mm:ss text, using the
 * invariant culture for text.
 */
using System.Globalization;

namespace BraneLin.Apps.Common.Extensions
{
    public static class TimeOnlyExtensions
    {
        private const string TimeFormatString = "HH':'mm':'ss";

        public static TimeOnly ToTimeOnly(this DateTime dateTime)
        {
            // Drops fractions of a second.
            return new TimeOnly(dateTime.Hour, dateTime.Minute, dateTime.Second);
        }

        public static TimeOnly? ToTimeOnly(this int? intValue)
        {
            if (intValue == null)
                return null;
            return ToTimeOnly(intValue.Value);
        }

        public static TimeOnly ToTimeOnly(this int intValue)
        {
            return FromIntValue(intValue);
        }

        public static int ToInt(this TimeOnly timeOnly)
        {
            // 13:05:09 becomes 130509.
            return timeOnly.Hour * 10_000 + timeOnly.Minute * 100 + timeOnly.Second;
        }

        public static TimeOnly FromIntValue(int intVal)
        {
            // Division reverses the packing; digits such as 126000 (minute 60) make the TimeOnly
            // constructor throw.
            return new TimeOnly(intVal / 10_000, intVal / 100 % 100, intVal % 100);
        }

        public static TimeOnly? FromTimeString(this string timeString)
        {
            // Null or empty text yields null instead of a parse failure; any other text must match
            // exactly, or ParseExact throws FormatException.
            if (string.IsNullOrEmpty(timeString))
                return null;

            return TimeOnly.ParseExact(timeString, TimeFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string? ToTimeString(this TimeOnly? timeOnly)
        {
            if (timeOnly != null)
                return timeOnly.Value.ToTimeString();
            else
                return null;
        }

        public static string ToTimeString(this TimeOnly dateOnly)
        {
            return dateOnly.ToString(TimeFormatString, CultureInfo.InvariantCulture);
        }
    }
}
