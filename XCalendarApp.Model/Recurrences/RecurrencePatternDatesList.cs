/*
 * Models a series whose dates come only from IncludedDates. The start counts as on-pattern and no
 * dates are generated. ExpandRecurrenceStartDates therefore returns just the in-range included
 * dates minus ExcludedDates, without the start itself.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternDatesList : RecurrencePatternBase
    {
        public RecurrencePatternDatesList()
        {
        }

        public RecurrencePatternDatesList(int interval, RecurrencePatternEnding ending)
            : this(interval, ending, ApplicationSettings.Instance.FirstDayOfWeek)
        {
        }

        public RecurrencePatternDatesList(int interval, RecurrencePatternEnding ending, DayOfWeek firstDayOfWeek)
            : base(RecurrencePatternType.DatesList, interval, ending, firstDayOfWeek)
        {
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            return startDateTime;
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            // Count-based endings are not supported here; GetRecurrenceEndDate catches this
            // exception, reports it and returns null.
            throw ExceptionCreator.CreateNotImplementedException();
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            return new List<TZDateTime>();
        }
    }
}
