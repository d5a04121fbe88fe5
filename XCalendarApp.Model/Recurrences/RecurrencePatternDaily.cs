/*
 * Generates a series every Interval days from the start, keeping its time of day. Any start is
 * already on-pattern, so no alignment happens. Unlike the yearly and relative monthly patterns,
 * each step adds Interval days to the previous occurrence rather than offsetting from the start.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternDaily : RecurrencePatternBase
    {
        public RecurrencePatternDaily()
        {
        }

        public RecurrencePatternDaily(int interval, RecurrencePatternEnding ending)
            : this(interval, ending, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternDaily(int interval, RecurrencePatternEnding ending, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.Daily, interval, ending, firstDayOfWeek)
        {
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            return startDateTime;
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            TZDateTime? result = startDateTime;

            int occurencesNo = 0;
            bool done = false;

            // The loop makes ByNumber minus one steps. For example, ByNumber 4 with Interval 2
            // adds 2 days three times, giving start plus 6 days. A ByNumber of 1 or less returns
            // the start.
            while (!done)
            {
                occurencesNo++;

                if (this.RecurrenceEndedByNumber(occurencesNo))
                {
                    done = true;
                }
                else
                {
                    result = result.Value.AddDays(this.Interval);
                }
            }

            return result.Value;
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> result = new List<TZDateTime>();

            TZDateTime currentDateTime = startDateTime;

            int occurencesNo = 0;

            // Walks every occurrence from the series start, including those before rangeStartDate,
            // because the ByNumber limit is counted from the first occurrence.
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

                occurencesNo++;

                if (RecurrenceEndedByNumber(occurencesNo))
                {
                    break;
                }

                currentDateTime = currentDateTime.AddDays(this.Interval);
            }

            return result;
        }
    }
}
