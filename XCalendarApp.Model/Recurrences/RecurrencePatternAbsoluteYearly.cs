/*
 * Generates a yearly series on a fixed month and day every Interval years. Each occurrence keeps
 * the time of day and time zone of the series start. GetPatternStartDateTime moves a start that is
 * not on that month and day forward to the first year that has it. The base class then passes that
 * aligned start to GetRecurrenceEndDateByNumber or ExpandRecurrenceStartDatesEx. Both step by
 * whole multiples of Interval years from the aligned start. When OnlyExactDates is set, they skip
 * any year where the shifted date has a different day number than the start.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternAbsoluteYearly : RecurrencePatternBase
    {
        public RecurrencePatternAbsoluteYearly()
        {
        }

        public RecurrencePatternAbsoluteYearly(int interval, RecurrencePatternEnding ending, int dayOfMonth, int monthOfYear)
            : this(interval, ending, dayOfMonth, monthOfYear, false, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternAbsoluteYearly(int interval, RecurrencePatternEnding ending, int dayOfMonth, int monthOfYear, bool onlyExactDates)
            : this(interval, ending, dayOfMonth, monthOfYear, onlyExactDates, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternAbsoluteYearly(int interval, RecurrencePatternEnding ending, int dayOfMonth, int monthOfYear, bool onlyExactDates, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.AbsoluteYearly, interval, ending, firstDayOfWeek)
        {
            this.DayOfMonth = dayOfMonth;
            this.MonthOfYear = monthOfYear;
            this.OnlyExactDates = onlyExactDates;
        }

        public int DayOfMonth
        {
            get;
            set;
        }

        public int MonthOfYear
        {
            get;
            set;
        }

        public bool OnlyExactDates
        {
            get;
            set;
        }

        private TZDateTime GetAbsDateTime(TZDateTime startDateTime)
        {
            try
            {
                // Only the year, time of day and time zone come from startDateTime; month and day
                // always come from the pattern.
                return new TZDateTime(startDateTime.Year, this.MonthOfYear, this.DayOfMonth, startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
            }
            catch (Exception ex)
            {
                // Attaches the inputs to the exception's Data before rethrowing, so a failure to
                // build the date can be traced to the month and day that caused it.
                ex.Data.Add("startDateTime", startDateTime.ToString("yyyy-MM-dd HH:mm:ss"));
                ex.Data.Add("MonthOfYear", MonthOfYear);
                ex.Data.Add("DayOfMonth", DayOfMonth);
                throw ex;
            }
        }

        private TZDateTime? TryGetAbsDateTime(TZDateTime startDateTime)
        {
            // Returns null for a day the month lacks in that year. For example, DayOfMonth 29 with
            // MonthOfYear 2 in 2023 gives null, because DateTime.DaysInMonth returns 28.
            // MonthOfYear must be 1 to 12, or DaysInMonth throws.
            if (this.DayOfMonth > DateTime.DaysInMonth(startDateTime.Year, this.MonthOfYear))
            {
                return null;
            }

            return GetAbsDateTime(startDateTime);
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            // A null or different candidate means the start is off-pattern. Example: start
            // 2023-03-10 09:00, month 2, day 29, Interval 1. Try 0 gives null for 2023; try 1
            // gives 2024-02-29 09:00, which is not before the start and is returned.
            if (TryGetAbsDateTime(startDateTime) != startDateTime)
            {
                TZDateTime? result = null;
                var tryno = 0;
                while (true)
                {
                    result = TryGetAbsDateTime(startDateTime.AddYears(tryno * this.Interval));
                    tryno++;

                    // Gives up after 100 tries, so a pattern date that never comes on or after the
                    // start cannot loop forever.
                    if (tryno > 100)
                    {
                        throw new Exception("GetPatternStartDateTime LOOP error");
                    }

                    if (result.HasValue && result.Value >= startDateTime)
                    {
                        break;
                    }
                }

                return result.Value;
            }
            else
                return startDateTime;
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            TZDateTime? result = startDateTime;

            // Each pass counts one occurrence, and once RecurrenceEndedByNumber reports the limit,
            // result holds that occurrence. With a limit of 3, Interval 2 and no skipped years,
            // the passes advance to start plus 2 and then plus 4 years, and the third pass stops
            // there. A limit of 1 returns the start itself.
            int occurencesNo = 0;
            bool done = false;

            var tryno = 0;
            while (!done)
            {
                occurencesNo++;

                if (this.RecurrenceEndedByNumber(occurencesNo))
                {
                    done = true;
                }
                else
                {
                    do
                    {
                        tryno++;
                        // Each candidate is offset from the original start, not from the previous
                        // result, so a day change caused by one year's shift does not carry into
                        // later years.
                        result = startDateTime.AddYears(tryno * this.Interval);
                    } 
                    while (this.OnlyExactDates && result.Value.Day != startDateTime.Day);
                }
            }

            return result.Value;
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> result = new List<TZDateTime>();

            TZDateTime currentDateTime = startDateTime;

            int occurencesNo = 0;
            var tryno = 0;
            while (CurrentDateBeforeEnd(currentDateTime, rangeEndDate))
            {
                TZDateTime appointmentStartDateTime = currentDateTime;
                TZDateTime appointmentEndDateTime = appointmentStartDateTime.Add(appointmentDuration);

                if (RecurrenceEndedByDate(appointmentStartDateTime))
                {
                    break;
                }

                if (AppointmentIsInRange(rangeStartDate, rangeEndDate, appointmentStartDateTime, appointmentEndDateTime))
                {
                    result.Add(appointmentStartDateTime);
                }

                // Occurrences before the requested range still count here, so a ByNumber ending is
                // measured from the pattern start, not from rangeStartDate.
                occurencesNo++;

                if (RecurrenceEndedByNumber(occurencesNo))
                {
                    break;
                }

                do
                {
                    tryno++;
                    currentDateTime = startDateTime.AddYears(tryno * this.Interval);
                }
                while (this.OnlyExactDates && currentDateTime.Day != startDateTime.Day);
            }

            return result;
        }

    }
}
