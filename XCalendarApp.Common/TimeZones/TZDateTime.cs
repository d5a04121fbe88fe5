/*
 * Pairs a wall-clock value with the id of the zone it belongs to. Id 0 marks a floating all-day
 * date, which is never converted. Conversions go through `TimeZoneInfo` objects looked up by id,
 * with a fast path for the current app zone. Equality needs both the value and the zone to match.
 * Ordering and subtraction compare raw wall clocks when the zones match and UTC instants when they
 * differ. XML serialization and `Parse` use a compact "zoneId@ticks" text form.
 */
using System;
using System.Xml;
using System.Xml.Serialization;
using System.Xml.Schema;
using System.Runtime.CompilerServices;

using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.TimeZones;
using XCalendarApp.Common.Configuration;

namespace XCalendarApp.Common.Timezones.DateTimes
{
    /// <summary>
    ///     Represents a point in time with specific time zone information.
    ///     The class comes to solve some of the problems of DateTime + DateTimeTZ ("sh*t")
    /// </summary>
    public struct TZDateTime : IXmlSerializable, IComparable, IComparable<TZDateTime>
    {
        /// <summary>
        /// An all-day value holds a midnight date that stays the same calendar date in every zone.
        /// </summary>
        public const short TZ_ALLDAY = 0;

        private DateTime DateTime
        {
            get;
            set;
        }

        /// <summary>
        /// The raw wall-clock value; its meaning depends on `TimeZoneId`.
        /// </summary>
        public DateTime UnspecifiedDateTime
        {
            get { return DateTime; }
        }

        public short TimeZoneId
        {
            get; private set;
        }



        /// <summary>
        /// Captures the app zone id at this moment. Unlike `AppDateTime`, the value is not
        /// reinterpreted if the app zone later changes.
        /// </summary>
        public TZDateTime(AppDateTime appDateTime)
            : this(appDateTime.DateTime, AppTimeZone.Instance.CurrentId)
        {
        }

        /// <summary>
        /// An all-day date.
        /// </summary>
        public TZDateTime(int year, int month, int day)
            : this(year, month, day, TZ_ALLDAY)
        {
        }

        /// <summary>
        /// A wall-clock time in the current app zone.
        /// </summary>
        public TZDateTime(int year, int month, int day, int hour, int minute, int second)
            : this(year, month, day, hour, minute, second, AppTimeZone.Instance.CurrentId)
        {
        }

        public TZDateTime(int year, int month, int day, short timezoneId)
            : this(new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Unspecified), timezoneId)
        {
        }

        public TZDateTime(int year, int month, int day, int hour, int minute, int second, short timezoneId)
            : this(new DateTime(year, month, day, hour, minute, second, DateTimeKind.Unspecified), timezoneId)
        {
        }

        public TZDateTime(long utcTicks, short timezoneId)
        {
            this.TimeZoneId = timezoneId;
            // For the all-day id, the UTC ticks are relabeled rather than converted, so they must
            // already be midnight. For any other id, the instant becomes that zone's wall time.
            this.DateTime = FromUtc(new DateTime(utcTicks, DateTimeKind.Utc), timezoneId);
        }

        public TZDateTime(DateTime tzDateTime, short timezoneId)
        {
            DebugCheck.Assert(tzDateTime.Kind == DateTimeKind.Unspecified);
            // All-day values must be exactly midnight. `Date` and the three-int constructors meet
            // this rule.
            if (timezoneId == TZ_ALLDAY)
            {
                DebugCheck.Assert(tzDateTime.Date == tzDateTime);
            }

            this.TimeZoneId = timezoneId;
            this.DateTime = tzDateTime;
        }

        /// <summary>
        /// Expects the "zoneId@ticks" form that `ToParsableString` writes. It fills a fresh default
        /// value, because `ParseString` sets both fields.
        /// </summary>
        public static TZDateTime Parse(string tzString)
        {
            TZDateTime result = new TZDateTime();
            result.ParseString(tzString);
            return result;
        }

        public int Year { get { return DateTime.Year; } }
        public int Month { get { return DateTime.Month; } }
        public int Day { get { return DateTime.Day; } }
        public int Hour { get { return DateTime.Hour; } }
        public int Minute { get { return DateTime.Minute; } }
        public int Second { get { return DateTime.Second; } }
        public DayOfWeek DayOfWeek { get { return DateTime.DayOfWeek; } }


        //
        //  Adding times (Always should result with new objects
        //
        public TZDateTime AddDays(int n)
        {
            // The Add methods keep the zone and work on the wall clock. On an all-day value, only
            // day, month and year steps keep the midnight rule.
            return new TZDateTime(DateTime.AddDays(n), TimeZoneId);
        }
        public TZDateTime AddMonths(int n)
        {
            return new TZDateTime(DateTime.AddMonths(n), TimeZoneId);
        }
        public TZDateTime AddYears(int n)
        {
            return new TZDateTime(DateTime.AddYears(n), TimeZoneId);
        }
        public TZDateTime AddHours(int n)
        {
            return new TZDateTime(DateTime.AddHours(n), TimeZoneId);
        }
        public TZDateTime AddMinutes(int n)
        {
            return new TZDateTime(DateTime.AddMinutes(n), TimeZoneId);
        }
        public TZDateTime AddSeconds(int n)
        {
            return new TZDateTime(DateTime.AddSeconds(n), TimeZoneId);
        }
        public TZDateTime Add(TimeSpan duration)
        {
            return new TZDateTime(DateTime.Add(duration), TimeZoneId);
        }

        public TZDateTime GetFirstDayOfWeek()
        {
            return new TZDateTime(DateTime.GetFirstDayOfWeek(), TimeZoneId);
        }


        public TZDateTime Date
        {
            get
            {
                return new TZDateTime(DateTime.Date, TimeZoneId);
            }
        }



        public TZDateTime ToAllDay()
        {
            // Keeps the time of day, so call `Date` first on a timed value to meet the all-day
            // midnight rule.
            return new TZDateTime(DateTime, TZ_ALLDAY);
        }

        public AppDateTime ToAppDateTime()
        {
            // An all-day value comes out as the same date in any zone. A timed value is converted
            // from its own zone into the app zone.
            DateTime appDateTime = ToTz(AppTimeZone.Instance.CurrentId);
            return new AppDateTime(appDateTime);
        }
        public UtcDateTime ToUtcDateTime()
        {
            DateTime utcDateTime = ToUtc(TimeZoneId);
            return new UtcDateTime(utcDateTime);
        }


        public string ToString(string format)
        {
            return DateTime.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return DateTime.ToString(format, provider);
        }






        private static DateTime FromUtc(DateTime utc, short timezoneId)
        {
            DebugCheck.Assert(utc.Kind == DateTimeKind.Utc);
            DateTime result;

            if (timezoneId == TZ_ALLDAY)
            {
                // Relabeling keeps the ticks, so an all-day date stored as UTC midnight reads back
                // as the same calendar date.
                result = utc.SetKind(DateTimeKind.Unspecified);
                //Do not change a single value
                DebugCheck.Assert(result.Date == result);

            }
            else 
            {
                TimeZoneInfo tzi = TZDateTime.GetTimeZoneInfo(timezoneId);
                result = TimeZoneHelper.Instance.ConvertTimeFromUtc(utc, tzi);
            }
            DebugCheck.Assert(result.Kind == DateTimeKind.Unspecified);
            return result;

        }

        private DateTime ToUtc(short timezoneId)
        {
            DebugCheck.Assert(this.DateTime.Kind == DateTimeKind.Unspecified);
            DateTime result;
            // All-day values map to UTC midnight of the same date, mirroring `FromUtc`, so a round
            // trip through UTC keeps the date.
            if (timezoneId == TZ_ALLDAY)
            {
                DebugCheck.Assert(DateTime.Date == DateTime);
                result = DateTime.SetKind(DateTimeKind.Utc);
            }
            else
            {
                TimeZoneInfo tzItem = TZDateTime.GetTimeZoneInfo(timezoneId);
                result = TimeZoneHelper.Instance.ConvertTimeToUtc(DateTime, tzItem);
            }
            DebugCheck.Assert(result.Kind == DateTimeKind.Utc);
            return result;
        }

        private DateTime ToTz(short newTimezoneId)
        {
            DebugCheck.Assert(this.DateTime.Kind == DateTimeKind.Unspecified);
            DateTime result;
            if (TimeZoneId == TZ_ALLDAY)
            {
                DebugCheck.Assert(DateTime.Date == DateTime);
                result = DateTime;
            }
            else if (TimeZoneId == newTimezoneId)
            {
                // When the zones are the same, no conversion or lookup is needed.
                result = this.DateTime;
            }
            else
            {
                TimeZoneInfo oldTzItem = TZDateTime.GetTimeZoneInfo(TimeZoneId);
                TimeZoneInfo newTzItem = TZDateTime.GetTimeZoneInfo(newTimezoneId);
                result = TimeZoneHelper.Instance.ConvertTime(DateTime, oldTzItem, newTzItem);
            }
            DebugCheck.Assert(result.Kind == DateTimeKind.Unspecified);
            return result;
        }




        private static
        TimeZoneInfo GetTimeZoneInfo(short timezoneId)
        {
            XTimeZone actTimeZUne = AppTimeZone.Instance.Current;
            // The current app zone is checked first, which skips the helper lookup for that id.
            if (timezoneId == actTimeZUne.DallaLinId)
            {
                return actTimeZUne.SystemTimeZoneInfo;
            }
            return TimeZoneHelper.Instance.GetTimeZone(timezoneId).SystemTimeZoneInfo;
        }


        public string ToParsableString()
        {
            // Example: zone 5 with ticks 0 gives "5@0". The kind is not stored; `ParseString`
            // restores it as Unspecified.
            return TimeZoneId.ToString() + "@" + DateTime.Ticks.ToString();
        }

        private void ParseString(string tzString)
        {
            // A string without '@' splits into one item, so `items[1]` throws
            // `IndexOutOfRangeException`. A non-numeric part throws `FormatException`.
            string[] items = tzString.Split('@');
            TimeZoneId = short.Parse(items[0]);
            DateTime = new DateTime(long.Parse(items[1]), DateTimeKind.Unspecified);
        }

        public bool IsAmbiguousTime()
        {
            // All-day values (id 0) have no wall-clock instant, so they are never ambiguous or
            // invalid.
            return TimeZoneId != 0 && TZDateTime.GetTimeZoneInfo(TimeZoneId).IsAmbiguousTime(DateTime);
        }

        public bool IsInvalidTime()
        {
            return TimeZoneId != 0 && TZDateTime.GetTimeZoneInfo(TimeZoneId).IsInvalidTime(DateTime);
        }
        public bool IsValidTime()
        {
            return !IsAmbiguousTime() && !IsInvalidTime();
        }
        public bool IsUnknownTimeZone()
        {
            return TimeZoneId == XTimeZone.UnknownID;
        }


        public XmlSchema GetSchema()
        {
            return null;
        }

        public void ReadXml(XmlReader reader)
        {
            // `Read` steps from the start element into its text, and `ReadEndElement` consumes the
            // closing tag, leaving the reader just past this element.
            reader.Read();
            string tzString = reader.ReadContentAsString();
            ParseString(tzString);

            reader.ReadEndElement();
        }


        public void WriteXml(XmlWriter writer)
        {
            // Writes only the text. The enclosing element comes from the serializer, which matches
            // what `ReadXml` reads.
            writer.WriteString(ToParsableString());
        }



        ////
        ////  Operators
        ////

        // Overload operator ==. 
        public static bool operator ==(TZDateTime d1, TZDateTime d2)
        {
            // Equality needs the same zone. The same instant held in two zones is not equal here,
            // even though `CompareTo` returns 0 for it.
            return (d1.DateTime == d2.DateTime && d1.TimeZoneId == d2.TimeZoneId);
        }

        // Overload operator !=. 
        public static bool operator !=(TZDateTime d1, TZDateTime d2)
        {
            return (d1.DateTime != d2.DateTime || !(d1.TimeZoneId == d2.TimeZoneId));
        }

        // Overload Arithmetic(+) operator. 
        public static TZDateTime operator +(TZDateTime dt, TimeSpan ts)
        {
            return dt.Add(ts);
        }

        // Overload Arithmetic(-) operator. 
        public static TimeSpan operator -(TZDateTime d1, TZDateTime d2)
        {
            if (d1.TimeZoneId == d2.TimeZoneId)
            {
                return d1.DateTime - d2.DateTime;
            }
            else
            {
                // Mixed zones are compared as instants. Example: 10:00 in a UTC+2 zone minus 09:00
                // in a UTC zone gives 08:00 - 09:00 UTC, which is minus one hour; the raw wall
                // clocks would have given plus one hour.
                return d1.ToUtcDateTime() - d2.ToUtcDateTime();
            }
        }

        // Overload Arithmetic(<) operator. 
        public static bool operator <(TZDateTime t1, TZDateTime t2)
        {
            if (t1.TimeZoneId == t2.TimeZoneId)
            {
                return t1.DateTime < t2.DateTime;
            }
            else
            {
                // An all-day value takes part here as UTC midnight of its date.
                return t1.ToUtcDateTime() < t2.ToUtcDateTime();
            }
        }

        // Overload Arithmetic(>) operator. 
        public static bool operator >(TZDateTime t1, TZDateTime t2)
        {
            if (t1.TimeZoneId == t2.TimeZoneId)
            {
                return t1.DateTime > t2.DateTime;
            }
            else
            {
                return t1.ToUtcDateTime() > t2.ToUtcDateTime();
            }
        }

        // Overload Arithmetic(<=) operator. 
        public static bool operator <=(TZDateTime t1, TZDateTime t2)
        {
            if (t1.TimeZoneId == t2.TimeZoneId)
            {
                return t1.DateTime <= t2.DateTime;
            }
            else
            {
                return t1.ToUtcDateTime() <= t2.ToUtcDateTime();
            }
        }

        // Overload Arithmetic(>=) operator. 
        public static bool operator >=(TZDateTime t1, TZDateTime t2)
        {
            if (t1.TimeZoneId == t2.TimeZoneId)
            {
                return t1.DateTime >= t2.DateTime;
            }
            else
            {
                return t1.ToUtcDateTime() >= t2.ToUtcDateTime();
            }
        }

		public int CompareTo(object obj)
		{
            DateTime dt = this.DateTime;
            // Same ordering as the typed overload, converting zones when they differ.
            return CompareTo((TZDateTime)obj);
        }

		public int CompareTo(TZDateTime other)
		{
			if ( this.TimeZoneId == other.TimeZoneId)
			{
                return DateTime.CompareTo(other.DateTime);
			}
			else
			{
				return this.ToUtcDateTime().CompareTo(other.ToUtcDateTime());
			}
		}
		public override bool Equals(Object obj)
    {
            return (obj is TZDateTime) && ((TZDateTime)obj == this);
        }
        public override int GetHashCode()
        {
            // Ignores the zone. Values that are equal under `==` share the same `DateTime`, so
            // their hashes still agree.
            return DateTime.GetHashCode();
        }


        public static readonly TZDateTime MinValue;

        static TZDateTime()
        {
            DateTime dt = DateTime.MinValue;
            // Both readonly fields are assigned here, so their declaration order does not matter.
            // Both are all-day, so converting them only relabels the ticks and never shifts them
            // by an offset.
            TZDateTime.MinValue = new TZDateTime(dt.Date.SetKind(DateTimeKind.Unspecified), TZ_ALLDAY);

            dt = DateTime.MaxValue;
            TZDateTime.MaxValue = new TZDateTime(dt.Date.SetKind(DateTimeKind.Unspecified), TZ_ALLDAY);
        }
        public static readonly TZDateTime MaxValue;
    }
}
