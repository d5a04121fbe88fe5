/*
 * Generates the start dates of a monthly recurrence that falls on a fixed day of the month every
 * Interval months. GetPatternStartDateTime moves the first occurrence forward to the first month
 * in which DayOfMonth exists and is not before the given start. The expansion and end-date
 * routines then step from that start by whole multiples of Interval months. With OnlyExactDates
 * they skip results whose day differs from the start's day. The shorter constructors take the
 * first day of the week from ApplicationSettings.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternAbsoluteMonthly : RecurrencePatternBase
    {
        #region Constructors

        public RecurrencePatternAbsoluteMonthly()
        {
        }

        public RecurrencePatternAbsoluteMonthly(int interval, RecurrencePatternEnding ending, int dayOfMonth)
            : this(interval, ending, dayOfMonth, false, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternAbsoluteMonthly(int interval, RecurrencePatternEnding ending, int dayOfMonth, bool onlyExactDates)
            : this(interval, ending, dayOfMonth, onlyExactDates, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternAbsoluteMonthly(int interval, RecurrencePatternEnding ending, int dayOfMonth, bool onlyExactDates, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.AbsoluteMonthly, interval, ending, firstDayOfWeek)
        {
            DayOfMonth = dayOfMonth;
            OnlyExactDates = onlyExactDates;
        }

        #endregion

        #region Properties

        public int DayOfMonth { get; set; }

        public bool OnlyExactDates { get; set; }

        #endregion

        /// <summary>
        /// Builds the given day in startDateTime's month, keeping its time and time zone. Returns
        /// null when the month is too short, for example day 31 in a 30-day month.
        /// </summary>
        protected TZDateTime? CreateDateTime(TZDateTime startDateTime, int dayNumber)
        {
            int aantalDagenInMaand = GetAantalDagenInMaand(startDateTime);
            if (dayNumber > aantalDagenInMaand)
                return null;

            return new TZDateTime(startDateTime.Year, startDateTime.Month, dayNumber, startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
        }

        /// <summary>
        /// Finds the length of startDateTime's month by taking the first day of the next month and
        /// going back one day. For a start in February 2024, March 1 minus one day is February 29,
        /// giving 29.
        /// </summary>
        private int GetAantalDagenInMaand(TZDateTime startDateTime)
        {
            var d = startDateTime.AddMonths(1);
            DateTime dt = new DateTime(d.Year, d.Month, 1);
            dt = dt.AddDays(-1);
            return dt.Day;
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            if (startDateTime.Day != DayOfMonth)
            {
                TZDateTime? dtValue;
                int loopCount = 0;
                // Tries month offsets 0, Interval, 2×Interval and so on from the start, skipping
                // months without DayOfMonth and dates before the start. For a start of Jan 20 with
                // DayOfMonth 15 and Interval 1, Jan 15 is too early, so the result is Feb 15.
                do
                {
                    dtValue = CreateDateTime(startDateTime.AddMonths(loopCount * Interval), DayOfMonth);
                    loopCount++;
                    // Throws after about a hundred attempts instead of looping forever, for
                    // example when DayOfMonth fits no month at all.
                    if (loopCount > 100)
                        throw new Exception("GetPatternStartDateTime LOOP error");
                } while (!dtValue.HasValue || dtValue < startDateTime);
                return dtValue.Value;
            }

            return startDateTime;
        }

        /// <summary>
        /// Finds the last occurrence of a series that ends after a number of occurrences. Each pass
        /// counts one occurrence and, until RecurrenceEndedByNumber reports the count as reached,
        /// steps to the next multiple of Interval months from the original start. With Interval 2
        /// the dates run start, +2 months, +4 months.
        /// </summary>
        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            TZDateTime recurrenceEndDate = startDateTime;
            int count = 0;
            bool recurrenceEnded = false;

            int loopCount = 0;
            while (!recurrenceEnded)
            {
                count++;

                if (RecurrenceEndedByNumber(count))
                {
                    recurrenceEnded = true;
                    continue;
                }

                do
                {
                    // loopCount keeps growing across passes, so a skipped offset is never tried
                    // again. With OnlyExactDates, offsets whose resulting day differs from the
                    // start's day are passed over and are not counted as occurrences.
                    loopCount++;
                    recurrenceEndDate = startDateTime.AddMonths(loopCount * Interval);
                } while (OnlyExactDates && recurrenceEndDate.Day != startDateTime.Day);
            }

            return recurrenceEndDate;
        }

        /// <summary>
        /// Walks the occurrences from the start until the range end, an end date or the occurrence
        /// count stops it, and collects those that overlap the requested range.
        /// </summary>
        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> startDates = new List<TZDateTime>();

            int count = 0;
            var nextStartDateTime = startDateTime;

            int loopCount = 0;
            while (CurrentDateBeforeEnd(nextStartDateTime, rangeEndDate))
            {
                var thisStartDateTime = nextStartDateTime;
                var thisEndDateTime = thisStartDateTime.Add(appointmentDuration);

                if (RecurrenceEndedByDate(thisStartDateTime))
                    break;

                if (AppointmentIsInRange(rangeStartDate, rangeEndDate, thisStartDateTime, thisEndDateTime))
                {
                    startDates.Add(thisStartDateTime);
                }

                // The count includes occurrences outside the requested range, so a numbered ending
                // is counted from the series' first occurrence.
                count++;
                if (RecurrenceEndedByNumber(count))
                    break;

                do
                {
                    loopCount++;
                    nextStartDateTime = startDateTime.AddMonths(loopCount * Interval);
                } while (OnlyExactDates && nextStartDateTime.Day != startDateTime.Day);
            }

            return startDates;
        }
    }
}
