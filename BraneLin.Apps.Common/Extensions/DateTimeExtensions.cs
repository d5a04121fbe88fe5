/*
 * Formats DateTimes as RFC 3339 text via XmlConvert, parses such text back to UTC, and offers a
 * few display and rounding helpers.
 */
using System.Xml;

namespace BraneLin.Apps.Common.Extensions
{
    public static class DateTimeExtensions
    {
        public static string ToUtcString(this DateTime dateTime)
        {
            // ToUniversalTime treats an Unspecified value as local time before the UTC text is
            // written.
            return dateTime.ToUniversalTime().ToRfc3339String();
        }

        public static string ToRfc3339String(this DateTime dateTime)
        {
            switch (dateTime.Kind)
            {
                case DateTimeKind.Utc:
                    return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Utc);

                case DateTimeKind.Local:
                    return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Local);

                case DateTimeKind.Unspecified:
                    // An Unspecified value is written as local time, with the local offset.
                    return XmlConvert.ToString(dateTime, XmlDateTimeSerializationMode.Local);

                default:
                    throw new NotImplementedException();
            }
        }

        public static DateTime SetKind(this DateTime dt, DateTimeKind kind)
        {
            return new DateTime(dt.Ticks, kind);
        }

        public static DateTime FromRfc3339StringToUtc(string str)
        {
            // The offset in the text is applied: 10:00+02:00 comes back as 08:00 UTC.
            return XmlConvert.ToDateTimeOffset(str).UtcDateTime;
        }

        public static string ToSemiLongDate(this DateTime dt)
        {
            string germanFormat = "ddd, MMM d yyyy";
            return dt.ToString(germanFormat).Replace(".", "");
        }

        public static DateTime ToNearestDate(this DateTime dt)
        {
            DateTime result = dt.Date;
            // Rounds to a whole date: 12:59 stays on the same day, while 13:00 or later moves to
            // the next midnight.
            if (result != dt && dt.Hour > 12)
                result = result.AddDays(1);
            return result;
        }
    }
}
