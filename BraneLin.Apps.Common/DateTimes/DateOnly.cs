/*
 * Holds a calendar date as separate year, month and day values, built from a DateTime, from
 * validated parts or from a packed integer, and convertible back to either form.
 */
using System;

namespace BraneLin.Apps.Common.DateTimes
{
    /// <summary>
    /// <inheritdoc cref="DateOnly" summary="keyword="/>
    /// <br />
    /// 
    /// Provides date without timezone info but having the same use cases as <see cref="DateOnly"/>. .Net Standard 2.0 doesn't support  <see cref="DateOnly"/>.
    /// </summary>
    public struct DateOnly
    {
        public int Day { get; private set; }
        public int Month { get; private set; }
        public int Year { get; private set; }

        /// <summary>
        /// Keeps only the date parts, so the time of day and Kind are dropped.
        /// </summary>
        public DateOnly(DateTime unspecifiedDt)
        {
            Day = unspecifiedDt.Day;
            Month = unspecifiedDt.Month;
            Year = unspecifiedDt.Year;
        }

        /// <summary>
        /// Routing through DateTime makes an invalid combination throw ArgumentOutOfRangeException.
        /// </summary>
        public DateOnly(int year, int month, int day) : this(new DateTime(year, month, day, 0, 0, 0, DateTimeKind.Unspecified))
        {

        }

        /// <summary>
        /// Reads the integer as year*10000 + month*100 + day, which is the inverse of ToInt.
        /// </summary>
        public DateOnly(int intVal) : this(intVal / 10000, intVal / 100 % 100, intVal % 100)
        {

        }

        public int ToInt() => Year * 10000 + Month * 100 + Day;

        /// <summary>
        /// Throws for a default instance, whose fields are all zero.
        /// </summary>
        public DateTime ToDateTime() => new DateTime(Year, Month, Day, 0, 0, 0, DateTimeKind.Unspecified);

        /// <summary>
        /// Parts are not zero-padded, so month 3 prints as 3.
        /// </summary>
        public override string ToString() => $"{Year}-{Month}-{Day}";

        public override bool Equals(object obj)
        {
            if (obj is DateOnly d2)
                return this == d2;

            return false;
        }

        /// <summary>
        /// Distinct valid dates give distinct packed integers.
        /// </summary>
        public override int GetHashCode() => ToInt();

        public static bool operator ==(DateOnly d1, DateOnly d2) => (d1.Day == d2.Day && d1.Month == d2.Month && d1.Year == d2.Year);

        public static bool operator !=(DateOnly d1, DateOnly d2) => (d1.Day != d2.Day || d1.Month != d2.Month || d1.Year != d2.Year);
    }
}
