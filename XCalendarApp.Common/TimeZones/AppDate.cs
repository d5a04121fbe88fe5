namespace XCalendarApp.Common.Timezones.DateTimes
{
    using System;
    using System.Diagnostics.CodeAnalysis;
    using System.Linq;
    using System.Runtime.Serialization;
    using XCalendarApp.Common.Diagnostics;
    using XCalendarApp.Common.Extensions;
    using XCalendarApp.Common.Settings;
    using XCalendarApp.Common.TimeZones;

    /// <summary>
    /// A calendar date with no time of day, read in the app's current time zone. Equality and order
    /// follow the wrapped DateTime.
    /// </summary>
    public struct AppDate : IComparable, IComparable<AppDate>
    {
        private const string AppDateStringFormat = "yyyy-MM-dd";

        public DateTime DateTime
        {
            get;
            private set;
        }

        public AppDate(DateTime dt)
        {
            // The input must be midnight with Unspecified kind; these checks are debug-only, so
            // release builds accept any DateTime.
            DebugCheck.Assert(dt.Kind == DateTimeKind.Unspecified);
            DebugCheck.Assert(dt.Date == dt);

            this.DateTime = dt;
        }

        public AppDate(int year, int month, int day)
        {
            this.DateTime = new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Unspecified);
        }

        public bool IsAmbiguousDate(DateTime dt)
        {
            return AppTimeZone.Instance.Current.SystemTimeZoneInfo.IsAmbiguousTime(dt);
        }

        public bool IsInvalidDate(DateTime dt)
        {
            return AppTimeZone.Instance.Current.SystemTimeZoneInfo.IsInvalidTime(dt);
        }

        public bool IsValidDate(DateTime dt)
        {
            return !IsAmbiguousDate(dt) && !IsInvalidDate(dt);
        }

        public UtcDateTime ToUtcDateTime()
        {
            DateTime dt = DateTime;
            if (!IsValidDate(dt))
            {
                // if an invalid or ambiguous date is given (happens during a daylight saving switch), choose the and let it point to the previous hour).
                // Needed to support time zone changed from a time zone with dayligt switch to a time zone without.
                dt = dt.AddHours(-1);
                if (!IsValidDate(dt))
                {
                    // Throws when the hour before is also invalid or ambiguous.
                    throw new ArgumentException(string.Format("Ongeldige AppDate {0}, {1}", AppTimeZone.Instance.CurrentId, DateTime.ToString(AppDateStringFormat)));
                }
            }

            DateTime utcDateTime = XCalendarApp.Common.TimeZones.TimeZoneHelper.Instance.ConvertTimeToUtc(dt, AppTimeZone.Instance.Current.SystemTimeZoneInfo);
            // ToUtcDateTime relies on the helper returning a Utc-kind value.
            DebugCheck.Assert(utcDateTime.Kind == DateTimeKind.Utc);
            return new UtcDateTime(utcDateTime);
        }

        public AppDateTime ToAppDateTime()
        {
            return new AppDateTime(DateTime);
        }

        public AppDate AddDays(int n)
        {
            // The result keeps midnight and Unspecified kind because the source value has them.
            return new AppDate(DateTime.AddDays(n));
        }

        public AppDate AddMonths(int n)
        {
            return new AppDate(DateTime.AddMonths(n));
        }

        public AppDate AddYears(int n)
        {
            return new AppDate(DateTime.AddYears(n));
        }

        public int Year
        {
            get
            {
                return DateTime.Year;
            }
        }

        public int Month
        {
            get
            {
                return DateTime.Month;
            }
        }

        public int Day
        {
            get
            {
                return DateTime.Day;
            }
        }

        public DayOfWeek DayOfWeek
        {
            get
            {
                return DateTime.DayOfWeek;
            }
        }

        public static AppDate Today
        {
            get 
            {
                DateTime utcNow = DateTime.UtcNow;
                // "Today" is the date in the app's time zone, not the device's, so the two can
                // differ near midnight.
                return new AppDate(XCalendarApp.Common.TimeZones.TimeZoneHelper.Instance.ConvertTimeFromUtc(utcNow, AppTimeZone.Instance.Current.SystemTimeZoneInfo).Date);
            }
        }

        /// <summary>
        /// Returns the first visible day in the week, for the current user.
        /// </summary>
        public AppDate GetFirstDayOfWeek()
        {
            return new AppDate(DateTime.GetFirstDayOfWeek());
        }

        /// <summary>
        /// Returns the last visible day in the week, for the current user.
        /// </summary>
        public AppDate GetLastDayOfWeek()
        {
            DateTime day = DateTime;
            // Walks forward up to six days; if this date already falls on the setting's last day,
            // it is returned as is.
            while (day.DayOfWeek != ApplicationSettings.Instance.LastDayOfWeek)
            {
                day = day.AddDays(1);
            }

            return new AppDate(day);
        }

        public AppDate GetFirstDayOfMonth()
        {
            return new AppDate(this.DateTime.Year, this.DateTime.Month, 1);
        }
       
        /// <summary>
        /// Compares to.
        /// </summary>
        /// <param name="obj">The object.</param>
        /// <returns>
        /// A signed number indicating the relative values of this instance and
        /// <paramref name="obj"/>.
        /// </returns>
        public int CompareTo(object obj)
        {
            DateTime dOther = this.DateTime;
            // Throws InvalidCastException for any non-AppDate, and NullReferenceException for
            // null.
            return dOther.CompareTo(((AppDate)obj).DateTime);
        }

        public int CompareTo(AppDate other)
        {
            return this.DateTime.CompareTo(other.DateTime);
        }

        /// <summary>
        /// operator -.
        /// </summary>
        /// <param name="d1">The d1.</param>
        /// <param name="d2">The d2.</param>
        /// <returns>TimeSpan</returns>
        public static TimeSpan operator -(AppDate d1, AppDate d2)
        {
            // The result is always whole days, e.g. 2024-03-05 minus 2024-03-01 = 4 days.
            return d1.DateTime - d2.DateTime;
        }

        public static bool operator ==(AppDate d1, AppDate d2)
        {
            return d1.DateTime == d2.DateTime;
        }

        public static bool operator !=(AppDate d1, AppDate d2)
        {
            return d1.DateTime != d2.DateTime;
        }

        /// <summary>
        /// operator -.
        /// </summary>
        /// <param name="d1">The d1.</param>
        /// <param name="d2">The d2.</param>
        /// <returns>TimeSpan</returns>
        public static TimeSpan operator -(AppDateTime d1, AppDate d2)
        {
            return d1.DateTime - d2.DateTime;
        }

        public static bool operator <(AppDate t1, AppDate t2)
        {
            return t1.DateTime < t2.DateTime;
        }

        public static bool operator >(AppDate t1, AppDate t2)
        {
            return t1.DateTime > t2.DateTime;
        }

        public static bool operator <=(AppDate t1, AppDate t2)
        {
            return t1.DateTime <= t2.DateTime;
        }

        public static bool operator >=(AppDate t1, AppDate t2)
        {
            return t1.DateTime >= t2.DateTime;
        }

        /// <summary>
        /// Mixed comparisons treat an AppDate as its midnight, so the AppDate is less than any
        /// AppDateTime later that day.
        /// </summary>
        public static bool operator <(AppDate t1, AppDateTime t2)
        {
            return t1.DateTime < t2.DateTime;
        }

        public static bool operator >(AppDate t1, AppDateTime t2)
        {
            return t1.DateTime > t2.DateTime;
        }

        public static bool operator <=(AppDate t1, AppDateTime t2)
        {
            return t1.DateTime <= t2.DateTime;
        }

        public static bool operator >=(AppDate t1, AppDateTime t2)
        {
            return t1.DateTime >= t2.DateTime;
        }

        public static bool operator <(AppDateTime t1, AppDate t2)
        {
            return t1.DateTime < t2.DateTime;
        }

        public static bool operator >(AppDateTime t1, AppDate t2)
        {
            return t1.DateTime > t2.DateTime;
        }

        public static bool operator <=(AppDateTime t1, AppDate t2)
        {
            return t1.DateTime <= t2.DateTime;
        }

        public static bool operator >=(AppDateTime t1, AppDate t2)
        {
            return t1.DateTime >= t2.DateTime;
        }

        /// <summary>
        /// Converts to string using the format given.
        /// </summary>
        /// <param name="format">The format.</param>
        /// <returns>
        /// A <see cref="T:System.String"/> containing the value of the current
        /// instance in the specified format.
        /// </returns>
        public string ToString(string format)
        {
            return this.DateTime.ToString(format);
        }

        public string ToString(string format, IFormatProvider provider)
        {
            return this.DateTime.ToString(format, provider);
        }

        /// <summary>
        /// Converts to just the day name followed by the date in numbers. E.g.: "tuesday 13".
        /// </summary>
        /// <returns>name and number of day</returns>
        public string GetCustomizedDayNameWithNumber()
        {
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetDayName(this.DateTime.DayOfWeek) + " " + this.DateTime.Day.ToString();
        }

        /// <summary>
        /// Gets the week number of this appDate.
        /// </summary>
        public int GetWeekNumber()
        {
            return DateTimeExtensions.GetWeekNumber(this.DateTime);
        }

        public string GetCustomizedShortDayNameWithNumber()
        {
            // Keeps the first two characters of the culture's abbreviated day name, e.g. "Tu 13".
            return System.Globalization.CultureInfo.CurrentCulture.DateTimeFormat.GetAbbreviatedDayName(this.DateTime.DayOfWeek).Left(2) + " " + this.DateTime.Day.ToString();
        }

        /// <summary>
        /// Determines whether the specified <see cref="AppDate"/> is equal to the current <see cref="AppDate"/>.
        /// </summary>
        /// <param name="obj">The object to compare with the current object.</param>
        /// <returns>true if the specified object is equal to the current object; otherwise, false.</returns>
        public override bool Equals(object obj)
        {
            return obj is AppDate && this == (AppDate)obj;
        }

        public override int GetHashCode()
        {
            return this.DateTime.GetHashCode();
        }

        public override string ToString()
        {
            return DateTime.ToString(AppDateStringFormat);
        }

        /// <summary>
        /// Tries to parse the date and returns it the appDate if found. If not found returns AppDate.Today and return false.
        /// </summary>
        /// <param name="s">yyyy-MM-dd</param>
        /// <param name="appDate">other Appdate</param>
        /// <returns>true if appDate is valid date otherwise</returns>
        public static bool TryParse(string s, out AppDate appDate)
        {
            DateTime dateTime;
            // Needs exactly yyyy-MM-dd, parsed with the current culture.
            if (DateTime.TryParseExact(s, AppDateStringFormat, null, System.Globalization.DateTimeStyles.None, out dateTime))
            {
                appDate = new AppDate(dateTime);
                return true;
            }

            // On failure the out value is today's date, not default, so always check the return
            // value.
            appDate = AppDate.Today;
            return false;
        }
    }
}
