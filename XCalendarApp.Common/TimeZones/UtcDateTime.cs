/*
 * Wraps a DateTime of Kind Utc so that UTC instants stay apart from app-zone wall times in
 * AppDateTime and TZDateTime. Each add method returns a new value through the checked constructor,
 * and DateTime arithmetic keeps the Kind, so results stay Utc. ToAppDateTime converts into
 * whatever app zone is current when it is called. AppDateTime.ToUtcDateTime and
 * TZDateTime.ToUtcDateTime lead back here. Comparison, equality and hashing all use the wrapped
 * DateTime, whose comparisons look at ticks only.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;


using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.TimeZones;

namespace XCalendarApp.Common.Timezones.DateTimes
{
    /// <summary>
    /// An instant in UTC; every stored DateTime has Kind Utc.
    /// </summary>
    public struct UtcDateTime : IComparable, IComparable<UtcDateTime>
    {
		public DateTime DateTime
        {
            get;
            private set;
		}

		/// <summary>
		/// Callers holding a value of another Kind must relabel it first, as GetFirstDayOfMonth and
		/// MinValue do with SetKind.
		/// </summary>
		public UtcDateTime(DateTime dt)
        {

            DebugCheck.Assert(dt.Kind == DateTimeKind.Utc);
            DateTime = dt;
        }

		/// <summary>
		/// The Kind is forced to Utc without any conversion of the ticks.
		/// </summary>
		public UtcDateTime(long utckTicks)
		{
            DateTime = new DateTime(utckTicks, DateTimeKind.Utc);
		}

		public static UtcDateTime Now
		{
			get
			{
                return new UtcDateTime(DateTime.UtcNow);
			}
		}

        public static UtcDateTime Today
        {
            get
            {
                // The UTC calendar day, which can differ from AppDateTime.Today.
                return new UtcDateTime(DateTime.UtcNow.Date);
            }
        }
        /// <summary>
        /// DateTime.Date keeps the Kind, so the result still passes the Utc check; e.g. 2020-03-05
        /// 23:30 UTC gives 2020-03-05 00:00 UTC, which may be a different day than the app-zone
        /// date.
        /// </summary>
        public UtcDateTime Date
        {
            get { return new UtcDateTime(DateTime.Date); }
        }

		public long Ticks
		{
            get { return DateTime.Ticks; }
		}


		//
		//  retrieving specific value
		//
        public int Year { get { return DateTime.Year; } }
        public int Month { get { return DateTime.Month; } }
        public int Day { get { return DateTime.Day; } }


		//
		//  Adding times(Always create new object and return it)
		//
		public UtcDateTime AddYears(int n)
		{
			// A result past DateTime.MaxValue or before MinValue throws
			// ArgumentOutOfRangeException from DateTime, and the same holds for every add method
			// below.
			return new UtcDateTime(DateTime.AddYears(n));
		}
		public UtcDateTime AddMonths(int n)
		{
			return new UtcDateTime(DateTime.AddMonths(n));
		}
		public UtcDateTime AddDays(int n)
		{
			return new UtcDateTime(DateTime.AddDays(n));
		}
		public UtcDateTime AddHours(int n)
		{
			return new UtcDateTime(DateTime.AddHours(n));
		}
		public UtcDateTime AddMinutes(int n)
		{
			return new UtcDateTime(DateTime.AddMinutes(n));
		}
		public UtcDateTime AddSeconds(int n)
		{
			return new UtcDateTime(DateTime.AddSeconds(n));
		}
		public UtcDateTime AddMilliseconds(int n)
		{
			return new UtcDateTime(DateTime.AddMilliseconds(n));
		}
		public UtcDateTime AddTicks(long n)
		{
			return new UtcDateTime(DateTime.AddTicks(n));
		}


		public UtcDateTime GetFirstDayOfMonth()
        {            
			// The extension's result kind is reset to Utc to pass the constructor check.
			return new UtcDateTime(DateTime.GetFirstDayOfMonth().SetKind(DateTimeKind.Utc));
		}


		//
		//  Value formatting...
		//
		public override string ToString()
		{
			// Sortable, culture-free layout, e.g. 2020-03-05 14:07:09.
			return ToString("yyyy-MM-dd HH:mm:ss");
		}
        public string ToString(string format)
        {
            return DateTime.ToString(format);
        }
        public string ToString(string format, IFormatProvider provider)
        {
            return DateTime.ToString(format, provider);
        }



        public string ToRfc3339String()
        {
            return DateTime.ToRfc3339String();
        }

        /// <summary>
        /// Reads an RFC 3339 date-time such as 2020-03-05T14:07:09Z; an offset is converted to UTC.
        /// </summary>
        public static UtcDateTime FromRfc3339String(string s)
        {
            return new UtcDateTime(BraneLin.Apps.Common.Extensions.DateTimeExtensions.FromRfc3339StringToUtc(s));
        }

        public AppDateTime ToAppDateTime()
        {
            // The zone is read at call time, so one instant gives different wall times after
            // SetAppTimeZone; e.g. 12:00 UTC becomes 14:00 in a zone at UTC+2 during the
            // conversion.
            DateTime dt = TimeZoneHelper.Instance.ConvertTimeFromUtc(DateTime, AppTimeZone.Instance.Current.SystemTimeZoneInfo);

            DebugCheck.Assert(dt.Kind == DateTimeKind.Unspecified);
            return new AppDateTime(dt);
        }

		//
		//  Comparison
		//

		public int CompareTo(object obj)
		{
            DateTime dt = DateTime;
            // Throws InvalidCastException for any other type or for null.
            return dt.CompareTo(((UtcDateTime)obj).DateTime);
		}

        public int CompareTo(UtcDateTime other)
        {
            // Both sides are Utc, so tick order is the order of the instants, unlike AppDateTime,
            // whose wall-clock order can differ across a daylight-saving change.
            return DateTime.CompareTo(other.DateTime);
        }

        public static bool operator ==(UtcDateTime d1, UtcDateTime d2) {
            return d1.DateTime == d2.DateTime;
        }
        public static bool operator !=(UtcDateTime d1, UtcDateTime d2) {
            return d1.DateTime != d2.DateTime;
        }
        public static TimeSpan operator -(UtcDateTime d1, UtcDateTime d2) {
            // The exact elapsed time, since UTC has no daylight-saving jumps; e.g. 10:00 minus
            // 08:30 on the same day gives 01:30:00.
            return d1.DateTime - d2.DateTime;
        }

        public static bool operator <(UtcDateTime t1, UtcDateTime t2) {
            return t1.DateTime < t2.DateTime;
        }
        public static bool operator >(UtcDateTime t1, UtcDateTime t2) {
            return t1.DateTime > t2.DateTime;
        }
        public static bool operator <=(UtcDateTime t1, UtcDateTime t2) {
            return t1.DateTime <= t2.DateTime;
        }
        public static bool operator >=(UtcDateTime t1, UtcDateTime t2) {
            return t1.DateTime >= t2.DateTime;
        }

        public override bool Equals(Object obj)
        {
            return (obj is UtcDateTime) && (this == (UtcDateTime)obj);
        }
        public override int GetHashCode()
        {
            // Built from the same DateTime that == compares, so equal values always hash alike.
            return DateTime.GetHashCode();
        }


        /// <summary>
        /// The Kind is set explicitly because DateTime.MinValue is Unspecified.
        /// </summary>
        public static readonly UtcDateTime MinValue = new UtcDateTime(DateTime.MinValue.SetKind(DateTimeKind.Utc));

    }
}
