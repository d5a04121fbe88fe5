using System;

namespace CalDav.iCalendar
{
    /// <summary>
    /// One iCalendar DATE or DATE-TIME value as written in the data: the wall-clock DateTime
    /// (Kind Unspecified) with the TZID it was given. TimeZone is "UTC" for values ending in Z and
    /// null for dates and floating times.
    /// </summary>
    public class CalendarDateTime
    {
        public bool IsDate { get; set; }
        public string TimeZone { get; set; }
        public DateTime DateTime { get; set; }

        public CalendarDateTime()
        {
        }

        public CalendarDateTime(bool isDate, string timeZone, DateTime dateTime)
        {
            IsDate = isDate;
            TimeZone = timeZone;
            DateTime = dateTime;
        }

        /// <summary>
        /// Two values are equal when they are written the same way: same kind, same TZID and same
        /// wall-clock time. The same instant in two zones does not count as equal.
        /// </summary>
        public override bool Equals(object obj)
        {
            var other = obj as CalendarDateTime;
            if (other == null)
            {
                return false;
            }

            return IsDate == other.IsDate && TimeZone == other.TimeZone && DateTime == other.DateTime;
        }

        public override int GetHashCode()
        {
            return DateTime.GetHashCode();
        }

        public static bool operator ==(CalendarDateTime d1, CalendarDateTime d2)
        {
            if (ReferenceEquals(d1, null))
            {
                return ReferenceEquals(d2, null);
            }
            return d1.Equals(d2);
        }

        public static bool operator !=(CalendarDateTime d1, CalendarDateTime d2)
        {
            return !(d1 == d2);
        }

        internal CalendarDateTime Clone()
        {
            return new CalendarDateTime(IsDate, TimeZone, DateTime);
        }
    }
}
