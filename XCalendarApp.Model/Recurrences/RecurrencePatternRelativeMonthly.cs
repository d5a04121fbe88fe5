/*
 * Generates a monthly series on a relative day, such as the second Tuesday, the last weekday or
 * the first weekend day, every Interval months. GetRelativeDayOfMonth finds that day by counting
 * DayOfWeekMatch hits forward from the 1st, or backward from the month's last day when
 * DayOfWeekIndex is -1. It keeps the time of day and time zone of its input.
 * GetPatternStartDateTime moves an off-pattern start to the first matching day not before it. The
 * count and expansion methods then walk month starts Interval months apart and skip candidates
 * earlier than the start. The protected constructor lets a subclass reuse this logic under its own
 * pattern type.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternRelativeMonthly : RecurrencePatternBase
    {
        public RecurrencePatternRelativeMonthly()
        {
        }

        public RecurrencePatternRelativeMonthly(int interval, RecurrencePatternEnding ending, RecurrenceDayOfWeekType recurrenceDayOfWeekType, int dayOfWeekIndex)
            : this(interval, ending, recurrenceDayOfWeekType, dayOfWeekIndex, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternRelativeMonthly(int interval, RecurrencePatternEnding ending, RecurrenceDayOfWeekType recurrenceDayOfWeekType, int dayOfWeekIndex, DayOfWeek firstDayOfWeek)
            : this(RecurrencePatternType.RelativeMonthly, interval, ending, recurrenceDayOfWeekType, dayOfWeekIndex, firstDayOfWeek)
        {
        }

        protected RecurrencePatternRelativeMonthly(RecurrencePatternType recurrencePatternType, int interval, RecurrencePatternEnding ending, RecurrenceDayOfWeekType recurrenceDayOfWeekType, int dayOfWeekIndex, DayOfWeek firstDayOfWeek)
            : base(recurrencePatternType, interval, ending, firstDayOfWeek)
        {
            this.RecurrenceDayOfWeekType = recurrenceDayOfWeekType;
            this.DayOfWeekIndex = dayOfWeekIndex;
        }

        public RecurrenceDayOfWeekType RecurrenceDayOfWeekType
        {
            get;
            set;
        }

        /// <summary>
        /// 1-based position of the matching day within the month, or -1 for the last match.
        /// </summary>
        public int DayOfWeekIndex
        {
            get;
            set;
        }

        protected TZDateTime GetRelativeDayOfMonth(TZDateTime currentMonth)
        {
            return this.GetRelativeDayOfMonth(currentMonth, currentMonth.Month);
        }

        /// <summary>
        /// monthOfYear replaces the month of currentMonth, while its year, time of day and time
        /// zone are kept.
        /// </summary>
        protected TZDateTime GetRelativeDayOfMonth(TZDateTime currentMonth, int monthOfYear)
        {
            TZDateTime dtFirstDayOfMonth = new TZDateTime(currentMonth.Year, monthOfYear, 1, currentMonth.Hour, currentMonth.Minute, currentMonth.Second, currentMonth.TimeZoneId);

            if (this.DayOfWeekIndex == -1)
            {
                // One month after the 1st, minus a day, gives the month's last day. From there the
                // loop steps back to the last matching day; for example, the last Friday of a
                // month ending on a Sunday is two days earlier.
                TZDateTime dt = dtFirstDayOfMonth.AddMonths(1).AddDays(-1);

                while (!this.DayOfWeekMatch(this.RecurrenceDayOfWeekType, dt.DayOfWeek))
                {
                    dt = dt.AddDays(-1);
                }

                return dt;
            }
            else
            {
                TZDateTime dt = dtFirstDayOfMonth;
                int matchIndex = 0;

                // Counts matches from the 1st and returns the day on which the count reaches
                // DayOfWeekIndex. Example: Weekday with index 1, in a month starting on a
                // Saturday, skips the 1st and 2nd and returns Monday the 3rd.
                while (dt.Month == dtFirstDayOfMonth.Month)
                {
                    if (this.DayOfWeekMatch(this.RecurrenceDayOfWeekType, dt.DayOfWeek))
                    {
                        matchIndex++;
                    }

                    if (matchIndex == this.DayOfWeekIndex)
                    {
                        return dt;
                    }

                    dt = dt.AddDays(1);
                }

                // Reached when the month has fewer matches than DayOfWeekIndex, such as a fifth
                // Monday in a month with only four. The inputs are added to the exception's Data.
                Exception ex = new Exception("Illegal WeekIndex ???");
                ex.Data.Add("DayOfWeekIndex", this.DayOfWeekIndex.ToString());
                ex.Data.Add("dtFirstDayOfMonth", dtFirstDayOfMonth.ToString("yyyy-MM-dd HH:mm:ss"));
                ex.Data.Add("RecurrenceDayOfWeekType", this.RecurrenceDayOfWeekType.ToString());
                ex.Data.Add("matchIndex", matchIndex);
                throw ex;
            }
        }

        protected bool DayOfWeekMatch(RecurrenceDayOfWeekType recurrenceDayOfWeekType, DayOfWeek actualDayOfWeek)
        {
            // Weekday means Monday to Friday, WeekendDay means Saturday or Sunday, and Day matches
            // any day. Any other enum value throws.
            switch (recurrenceDayOfWeekType)
            {
                case RecurrenceDayOfWeekType.Sunday:
                    return actualDayOfWeek == DayOfWeek.Sunday;
                case RecurrenceDayOfWeekType.Monday:
                    return actualDayOfWeek == DayOfWeek.Monday;
                case RecurrenceDayOfWeekType.Tuesday:
                    return actualDayOfWeek == DayOfWeek.Tuesday;
                case RecurrenceDayOfWeekType.Wednesday:
                    return actualDayOfWeek == DayOfWeek.Wednesday;
                case RecurrenceDayOfWeekType.Thursday:
                    return actualDayOfWeek == DayOfWeek.Thursday;
                case RecurrenceDayOfWeekType.Friday:
                    return actualDayOfWeek == DayOfWeek.Friday;
                case RecurrenceDayOfWeekType.Saturday:
                    return actualDayOfWeek == DayOfWeek.Saturday;
                case RecurrenceDayOfWeekType.Weekday:
                    return actualDayOfWeek != DayOfWeek.Saturday && actualDayOfWeek != DayOfWeek.Sunday;
                case RecurrenceDayOfWeekType.WeekendDay:
                    return actualDayOfWeek == DayOfWeek.Saturday || actualDayOfWeek == DayOfWeek.Sunday;
                case RecurrenceDayOfWeekType.Day:
                    return true;
                default:
                    throw new NotImplementedException("Unknown RecurrenceDayOfWeekType: " + recurrenceDayOfWeekType.ToString());
            }
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            TZDateTime? result = this.GetRelativeDayOfMonth(startDateTime);

            // Example: start 2024-05-20 10:00, second Tuesday, Interval 1. May's second Tuesday is
            // the 14th, which is earlier than the start. Try 0 finds May again, so try 1 looks in
            // June and returns 2024-06-11 10:00.
            if (startDateTime != result.Value)
            {
                result = null;
                int tryno = 0;

                while (true)
                {
                    // Only the year, month and time of the shifted start matter, because the day
                    // is recomputed from the 1st of that month.
                    result = this.GetRelativeDayOfMonth(startDateTime.AddMonths(tryno * this.Interval));

                    tryno++;

                    // Stops after 100 tries, so a matching day that never comes on or after the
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
            {
                return startDateTime;
            }
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            int occurencesNo = 0;
            bool done = false;

            // Stepping from the 1st of each month keeps the day at 1, so adding months never meets
            // a day the target month lacks.
            TZDateTime dtMonthStart = new TZDateTime(startDateTime.Year, startDateTime.Month, 1, startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);

            while (!done)
            {
                TZDateTime thisDateTime = this.GetRelativeDayOfMonth(dtMonthStart);

                // Candidates before the start, which can occur in the start's own month, are
                // neither counted nor returned.
                if (thisDateTime >= startDateTime)
                {
                    occurencesNo++;

                    if (this.RecurrenceEndedByNumber(occurencesNo))
                    {
                        done = true;
                        // The matched occurrence replaces the month-start cursor, so it becomes
                        // the return value.
                        dtMonthStart = thisDateTime;
                        break;
                    }
                }

                dtMonthStart = dtMonthStart.AddMonths(this.Interval);
            }

            return dtMonthStart;
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> result = new List<TZDateTime>();

            int occurencesNo = 0;

            TZDateTime dtMonthStart = new TZDateTime(startDateTime.Year, startDateTime.Month, 1, startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);

            // The range test uses the 1st of the month, not the occurrence, so a month whose 1st
            // is within rangeEndDate is still examined.
            while (this.CurrentDateBeforeEnd(dtMonthStart, rangeEndDate))
            {
                TZDateTime thisDateTime = this.GetRelativeDayOfMonth(dtMonthStart);

                if (thisDateTime >= startDateTime)
                {
                    TZDateTime appointmentStartDateTime = thisDateTime;
                    TZDateTime appointmentEndDateTime = appointmentStartDateTime.Add(appointmentDuration);

                    // The ByDate and ByNumber checks run only on candidates not before the start,
                    // matching how GetRecurrenceEndDateByNumber counts.
                    if (this.RecurrenceEndedByDate(thisDateTime))
                    {
                        break;
                    }

                    if (this.AppointmentIsInRange(rangeStartDate, rangeEndDate, thisDateTime, appointmentEndDateTime))
                    {
                        result.Add(appointmentStartDateTime);
                    }

                    // Counted even when outside the requested range, so the ByNumber limit runs
                    // from the series start.
                    occurencesNo++;

                    if (this.RecurrenceEndedByNumber(occurencesNo))
                    {
                        break;
                    }
                }

                dtMonthStart = dtMonthStart.AddMonths(this.Interval);
            }

            return result;
        }
    }
}
