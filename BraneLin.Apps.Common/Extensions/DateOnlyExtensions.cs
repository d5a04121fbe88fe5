/*
 * Converts DateOnly to and from DateTime, a packed yyyyMMdd integer and yyyy-MM-dd text, always
 * using the invariant culture for text.
 */
using System.Globalization;

namespace BraneLin.Apps.Common.Extensions
{
    public static class DateOnlyExtensions
    {
        private const string DateFormatString = "yyyy'-'MM'-'dd";

        public static DateOnly Today
        {
            get
            {
                DateTime i = DateTime.Today;
                return new DateOnly(i.Year, i.Month, i.Day);
            }
        }

        public static DateOnly ToDateOnly(this DateTime dateTime)
        {
            return new DateOnly(dateTime.Year, dateTime.Month, dateTime.Day);
        }

        public static DateOnly? ToDateOnly(this int? intValue)
        {
            if (intValue == null)
                return null;
            return ToDateOnly(intValue.Value);
        }

        public static DateOnly ToDateOnly(this int intValue)
        {
            return FromIntValue(intValue);
        }

        public static int ToInt(this DateOnly dateOnly)
        {
            // Packs the date as the decimal digits yyyyMMdd, so packed values sort in date order.
            return dateOnly.Year * 10_000 + dateOnly.Month * 100 + dateOnly.Day;
        }

        public static DateOnly FromIntValue(int intVal)
        {
            // Unpacks by division: /10000 gives the year, /100 % 100 the month and % 100 the day;
            // digits that form no valid date make the DateOnly constructor throw.
            return new DateOnly(intVal / 10_000, (intVal / 100) % 100, intVal % 100);
        }

        public static DateTime ToDateTime(this DateOnly dateOnly)
        {
            // Returns midnight of that day with Kind Unspecified, so no time zone is implied.
            return new DateTime(dateOnly.Year, dateOnly.Month, dateOnly.Day, 0, 0, 0, DateTimeKind.Unspecified);
        }

        public static DateOnly FromDateString(this string dateString)
        {
            // The text must match the format exactly, otherwise ParseExact throws FormatException.
            return DateOnly.ParseExact(dateString, DateFormatString, CultureInfo.InvariantCulture, DateTimeStyles.None);
        }

        public static string? ToDateString(this DateOnly? dateOnly)
        {
            if (dateOnly != null)
                return dateOnly.Value.ToDateString();
            else
                return null;
        }

        public static string ToDateString(this DateOnly dateOnly)
        {
            return dateOnly.ToString(DateFormatString, CultureInfo.InvariantCulture);
        }
    }
}
