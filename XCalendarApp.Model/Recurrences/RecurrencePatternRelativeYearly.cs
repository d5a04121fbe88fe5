/*
 * Yearly recurrence on a relative weekday of one month, for example the 2nd Tuesday of February,
 * built on the monthly relative pattern with MonthOfYear added. GetPatternStartDateTime moves a
 * start onto the first matching date on or after it. The end-by-count and expansion routines both
 * walk from day 1 of the start's month in steps of Interval years. They take the relative day in
 * each month they step to and count only dates on or after the start.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternRelativeYearly : RecurrencePatternRelativeMonthly
    {
        public RecurrencePatternRelativeYearly()
        {
        }

        /// <summary>
        /// Uses the app's configured first day of the week; the other overload takes it explicitly.
        /// </summary>
        public RecurrencePatternRelativeYearly(int interval, RecurrencePatternEnding ending,
            RecurrenceDayOfWeekType recurrenceDayOfWeekType, int dayOfWeekIndex, int monthOfYear)
            : this(interval, ending, recurrenceDayOfWeekType, dayOfWeekIndex, monthOfYear, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternRelativeYearly(int interval, RecurrencePatternEnding ending,
            RecurrenceDayOfWeekType recurrenceDayOfWeekType, int dayOfWeekIndex, int monthOfYear, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.RelativeYearly, interval, ending, recurrenceDayOfWeekType, dayOfWeekIndex, firstDayOfWeek)
        {
            MonthOfYear = monthOfYear;        // 1-12
        }

        public int MonthOfYear { get; set; }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            TZDateTime dateTime = GetRelativeDayOfMonth(startDateTime, MonthOfYear);
            // A start that already falls on the pattern date is kept as it is.
            if (startDateTime != dateTime)
            {
                int i = 0;
                TZDateTime? newStartDate;
                // Tries the start year, then that year plus Interval, plus twice Interval and so
                // on, taking the first relative date in MonthOfYear that is not before the start.
                // At most 100 candidates are checked, and then it throws instead of looping on.
                while (true)
                {
                    newStartDate = GetRelativeDayOfMonth(startDateTime.AddYears(i * Interval), MonthOfYear);
                    i++;

                    if (i > 100) throw new Exception("GetPatternStartDateTime LOOP error");

                    if (newStartDate != null && !(newStartDate < startDateTime)) break;
                }
                return newStartDate.Value;
            }

            return startDateTime;
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            int occurences = 0;
            bool found = false;
            // Starting on day 1 of the start's month, at the start's time, lets the first year's
            // relative day be found; dates before the start are passed over and not counted.
            TZDateTime dt = new TZDateTime(startDateTime.Year, startDateTime.Month, 1,
                                           startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
            while (!found)
            {
                TZDateTime occurenceDate = GetRelativeDayOfMonth(dt);

                if (occurenceDate >= startDateTime)
                {
                    occurences++;
                    if (RecurrenceEndedByNumber(occurences))
                    {
                        found = true;
                        dt = occurenceDate;
                        break;
                    }
                }
                dt = dt.AddYears(Interval);
            }
            return dt;
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> list = new List<TZDateTime>();

            // Start one first day of month (add interval)

            // Increment full years + interval
            int occurences = 0;
            for (TZDateTime dt = new TZDateTime(startDateTime.Year, startDateTime.Month, 1,
                                                 startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
                 CurrentDateBeforeEnd(dt, rangeEndDate);
                 dt = dt.AddYears(Interval))
            {
                // Check if right day of year, for example the 4th Tuesday in February

                // Calculate current Year
                TZDateTime ndt = GetRelativeDayOfMonth(dt);

                if (ndt >= startDateTime)
                {
                    TZDateTime endDate = ndt.Add(appointmentDuration);

                    // The date ending is checked before the range test, so a date it reports as
                    // ended is neither added nor counted.
                    if (RecurrenceEndedByDate(ndt)) break;

                    if (AppointmentIsInRange(rangeStartDate, rangeEndDate, ndt, endDate)) list.Add(ndt);

                    // Dates are counted whether or not they lie in the range, so a count ending
                    // spans the whole series. With an ending after 3 and a range holding only the
                    // third year, years one and two are counted but not added, year three is
                    // added, and the loop stops.
                    occurences++;
                    if (RecurrenceEndedByNumber(occurences)) break;
                }
            }

            return list;
        }
    }
}
