/*
 * Holds a wall-clock date and time with no zone attached; it is read as a time in whichever app
 * zone `AppTimeZone.Instance.Current` names at the moment of each call. Constructors and `Now`
 * turn UTC ticks into that zone's wall clock. `ToUtcDateTime` and the validity checks read the
 * stored value back against the same current zone. Arithmetic, comparison and equality all work on
 * the raw wall-clock `DateTime`, so no offset is applied. If the app zone changes, existing values
 * keep their numbers but mean a different instant.
 */
using System;
using System.Xml.Serialization;
using System.Xml.Schema;

using System.Globalization;

using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Configuration;
using XCalendarApp.Common.TimeZones;



namespace XCalendarApp.Common.Timezones.DateTimes
{
    public struct AppDateTime : IComparable, IComparable<AppDateTime>
    {

        //
        //  Constructors
        //
        public DateTime DateTime
        {
            get;
            private set;
        }

        /// <summary>
        /// Wraps a wall-clock value as it is. The kind must be Unspecified so that no library call
        /// reinterprets it as local or UTC. Every Add method and `Date` passes through here.
        /// </summary>
        internal AppDateTime(DateTime dt)
        {
            DebugCheck.Assert(dt.Kind == DateTimeKind.Unspecified);
            DateTime = dt;
        }
        public AppDateTime(long utcTicks, bool wholeDay)
        {
            // Whole-day ticks are a calendar date, not an instant. They are kept without
            // conversion and must fall on midnight.
            if (wholeDay) //The time will always be 00:00:00
            {
                DateTime = new DateTime(utcTicks, DateTimeKind.Unspecified);
                DebugCheck.Assert(DateTime.Date == DateTime);
            }
            else
            {
                //We want only the current timezone
                DateTime utcDateTime = new DateTime(utcTicks, DateTimeKind.Utc);
                // Timed ticks are an instant. They are converted to the wall clock of the app zone
                // that is current at this call.
                DateTime = TimeZoneHelper.Instance.ConvertTimeFromUtc(utcDateTime, AppTimeZone.Instance.Current.SystemTimeZoneInfo);
            }
        }
        /// <summary>
        /// As the two-argument constructor, but with noTimeZone the ticks are taken as the wall
        /// clock time as they are, without conversion and with the time of day kept.
        /// </summary>
        public AppDateTime(long utcTicks, bool wholeDay, bool noTimeZone)
        {
            if (noTimeZone)
            {
                DateTime = new DateTime(utcTicks, DateTimeKind.Unspecified);
            }
            else
            {
                // Assigning `this` reuses the two-argument constructor. `wholeDay` matters only on
                // this path.
                this = new AppDateTime(utcTicks, wholeDay);
            }
        }
        public AppDateTime(int year, int month, int day, int hour, int minute, int second)
            : this(new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified))
        {
        }

		/// <summary>
		/// Current date time with _current_ time zone
		/// </summary>
		public static AppDateTime Now
		{
			get
            {
                // Taking UTC first and then converting keeps the result in the app zone, even when
                // the app zone differs from the device zone.
                DateTime utcNow = DateTime.UtcNow;
                DateTime now = TimeZoneHelper.Instance.ConvertTimeFromUtc(utcNow, AppTimeZone.Instance.Current.SystemTimeZoneInfo);
                return new AppDateTime(now);
			}
		}

		/// <summary>
		/// Today date with current time zone and day time set to 0
		/// </summary>
		public static AppDateTime Today
		{
			get { return Now.Date; }
		}


        /// <summary>
        /// The stored wall time is read in the app zone current at this call, not at construction.
        /// If the app zone changed in between, the returned instant shifts by the difference
        /// between the zones.
        /// </summary>
        public UtcDateTime ToUtcDateTime()
        {
            DateTime dt = TimeZoneHelper.Instance.ConvertTimeToUtc(DateTime, AppTimeZone.Instance.Current.SystemTimeZoneInfo);
            DebugCheck.Assert(dt.Kind == DateTimeKind.Utc);
            return new UtcDateTime(dt);
        }

		//
		//  Adding times (Always create new object("pure" methods)
		//
        public AppDateTime AddMonths(int n)
        {
            return new AppDateTime(DateTime.AddMonths(n));
        }
        public AppDateTime AddDays(int n)
		{
			return new AppDateTime(DateTime.AddDays(n));
		}
		public AppDateTime AddHours(int n)
		{
            // Arithmetic works on the wall clock, not on instants. In a zone that skips from 02:00
            // to 03:00, 01:30 plus one hour gives 02:30, which `IsInvalidTime` then reports as
            // true.
            return new AppDateTime(DateTime.AddHours(n));
		}
		public AppDateTime AddMinutes(int n)
		{
            return new AppDateTime(DateTime.AddMinutes(n));
        }
		public AppDateTime AddSeconds(int n)
        {
            return new AppDateTime(DateTime.AddSeconds(n));
        }
		public AppDateTime Add(TimeSpan ts)
		{
            return new AppDateTime(DateTime.Add(ts));
		}


		//
		//  Delegates
		//
        public int Year { get { return DateTime.Year; } }
		public int Month { get { return DateTime.Month; } }
		public int Day { get { return DateTime.Day; } }
		public int Hour { get { return DateTime.Hour; } }
		public int Minute { get { return DateTime.Minute; } }
		public int Second { get { return DateTime.Second; } }


		public DayOfWeek DayOfWeek
		{
			get { return DateTime.DayOfWeek; }
		}
		public TimeSpan TimeOfDay
		{
			get {
                return DateTime.TimeOfDay;
            }
		}
		public AppDateTime Date
		{
            get
            {
                return new AppDateTime(DateTime.Date);
            }
		}


        public AppDate ToAppDate()
        {
            return new AppDate(DateTime.Date);
        }


		//
		//  Date substraction
		//
		public TimeSpan Subtract(AppDateTime dt)
		{
            // Wall-clock difference with no offset correction. Across a daylight-saving change,
            // the result can be an hour away from the time that actually passed.
            return DateTime.Subtract(dt.DateTime);
		}


		//
		//  Value formatting...
		//
		public string ToString(string format)
		{
            // Formats with the current culture, as `TZDateTime.ToString(format)` does implicitly.
            return DateTime.ToString(format, CultureInfo.CurrentCulture);
		}
		public string ToString(string format, IFormatProvider provider)
		{
            return DateTime.ToString(format, provider);
		}
		public string ToTimeFormatH()
		{
			return  TimeConfiguration.ToTimeFormatH(DateTime);
		}

		//
		//  Time zone checks
		//
		public bool IsAmbiguousTime()
		{
            // Ambiguous means the wall time occurs twice in the app zone, as when clocks fall
            // back.
            return AppTimeZone.Instance.Current.SystemTimeZoneInfo.IsAmbiguousTime(DateTime);
		}

		public bool IsInvalidTime()
		{
            return AppTimeZone.Instance.Current.SystemTimeZoneInfo.IsInvalidTime(DateTime);
        }

		public bool IsValidTime()
		{
			// A time counts as valid only if it maps to exactly one instant in the current app
			// zone.
			return !IsAmbiguousTime() && !IsInvalidTime();
		}


		//
		//  Comparison
		//
        public int CompareTo(object obj)
        {
            DateTime dt = DateTime;
            // The unboxing cast throws when `obj` is not an `AppDateTime`.
            return dt.CompareTo(((AppDateTime)obj).DateTime);
        }
        public int CompareTo(AppDateTime other)
        {
            return DateTime.CompareTo(other.DateTime);
        }
        public static bool operator ==(AppDateTime d1, AppDateTime d2) {
            return d1.DateTime == d2.DateTime;
        }
        public static bool operator !=(AppDateTime d1, AppDateTime d2) {
            return d1.DateTime != d2.DateTime;
        }       

        public static TimeSpan operator -(AppDateTime d1, AppDateTime d2) {
            return d1.DateTime - d2.DateTime;            
        }

        public static bool operator <(AppDateTime t1, AppDateTime t2) {
            return t1.DateTime < t2.DateTime;
        }
        public static bool operator > (AppDateTime t1, AppDateTime t2) {
            return t1.DateTime > t2.DateTime;
        }
        public static bool operator <=(AppDateTime t1, AppDateTime t2) {
            return t1.DateTime <= t2.DateTime;
        }
        public static bool operator >=(AppDateTime t1, AppDateTime t2) {            
            return t1.DateTime >= t2.DateTime;
        }

        public override bool Equals(Object obj)
        {
            return (obj is AppDateTime) && (this == (AppDateTime)obj) ;  
        }
        public override int GetHashCode()
        {
            // Hashes the same field that `==` compares, so values that are equal hash alike.
            return DateTime.GetHashCode();
        }


		/// <summary>
		/// Minimum value for AppDateTime
		/// </summary>
        public static readonly AppDateTime MinValue = new AppDateTime(DateTime.MinValue);

		/// <summary>
		/// Maximum value for AppDateTime
		/// </summary>
        public static readonly AppDateTime MaxValue = new AppDateTime(DateTime.MaxValue);        
	}
}
