/*
 * Weekly recurrence on a set of weekdays every Interval weeks, whose pattern start is the
 * appointment start itself. The end-by-count and expansion routines anchor on GetFirstDayOfWeek of
 * the start, rebuilt at the start's time of day. They scan seven days from there, count only
 * listed weekdays on or after the start, and then jump Interval weeks.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternWeekly : RecurrencePatternBase
    {
        public RecurrencePatternWeekly()
        {
        }

        public RecurrencePatternWeekly(int interval, RecurrencePatternEnding ending, List<DayOfWeek> daysOfWeek)
            : this(interval, ending, daysOfWeek, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternWeekly(int interval, RecurrencePatternEnding ending, List<DayOfWeek> daysOfWeek, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.Weekly, interval, ending, firstDayOfWeek)
        {
            DaysOfWeek = daysOfWeek;        // Sunday: 0, Monday: 1, Tuesday: 2, Wednesday: 3, Thursday: 4, Friday: 5, Saturday: 6
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            return startDateTime;
        }

        public List<DayOfWeek> DaysOfWeek { get; set; }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            TZDateTime dt = startDateTime;
            int occurences = 0;
            bool found = false;
            dt = dt.GetFirstDayOfWeek();
            // The anchor is rebuilt from its date parts with the start's time, so each scanned day
            // keeps the appointment's time of day.
            dt = new TZDateTime(dt.Year, dt.Month, dt.Day,
                                startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
            while (!found)
            {
                for (int i = 0; i < 7; i++)
                {
                    TZDateTime dtI = dt.AddDays(i);

                    if (dtI >= startDateTime)
                    {
                        if (DaysOfWeek.Contains(dtI.DayOfWeek))
                        {
                            occurences++;
                        }

                        // This runs on every day, but the count grows only on listed weekdays, so
                        // the result is the day on which the Nth listed weekday is reached.
                        if (RecurrenceEndedByNumber(occurences))
                        {
                            found = true;
                            dt = dtI;
                            break;
                        }
                    }
                }
                // Skips the rest of the interval: with Interval 2, only every other week is
                // scanned.
                if (!found) dt = dt.AddDays(Interval * 7);
            }

            return dt;
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            List<TZDateTime> list = new List<TZDateTime>();

            TZDateTime dt = startDateTime;
            int occurences = 0;
            dt = dt.GetFirstDayOfWeek();
            dt = new TZDateTime(dt.Year, dt.Month, dt.Day,
                                startDateTime.Hour, startDateTime.Minute, startDateTime.Second, startDateTime.TimeZoneId);
            // The range end is tested only at each week anchor; later days of the last week that
            // fall past it are filtered out by AppointmentIsInRange.
            for (; CurrentDateBeforeEnd(dt, rangeEndDate); dt = dt.AddDays(Interval * 7))
            {
                for (int i = 0; i < 7; i++)
                {
                    TZDateTime dtI = dt.AddDays(i);

                    if (dtI >= startDateTime)
                    {
                        TZDateTime endDate = dtI.Add(appointmentDuration);

                        if (RecurrenceEndedByDate(dtI)) return list;

                        if (DaysOfWeek.Contains(dtI.DayOfWeek))
                        {
                            if (AppointmentIsInRange(rangeStartDate, rangeEndDate, dtI, endDate)) list.Add(dtI);

                            // Days are counted even when they fall outside the range, so a count
                            // ending spans the whole series. For example, with Interval 2, Monday
                            // and Wednesday, and a start on a Wednesday, the first week gives only
                            // that Wednesday and the week two later gives Monday and Wednesday.
                            occurences++;
                        }

                        if (RecurrenceEndedByNumber(occurences)) return list;
                    }
                }
            }

            return list;
        }
    }
}
