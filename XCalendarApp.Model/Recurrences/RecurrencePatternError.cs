/*
 * Models a pattern that generates no dates. It has Interval 0, no ending and Monday as its first
 * day of week. GetRecurrenceEndDate therefore returns null, and expansion yields only the in-range
 * IncludedDates minus ExcludedDates.
 */
using System;
using System.Collections.Generic;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternError : RecurrencePatternBase
    {
        public RecurrencePatternError()
            : base(RecurrencePatternType.Error, 0, null, DayOfWeek.Monday)
        {
        }

        public override TZDateTime GetPatternStartDateTime(TZDateTime startDateTime)
        {
            return startDateTime;
        }

        protected override TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber)
        {
            // Ending starts null for this type, so GetRecurrenceEndDate returns before it reaches
            // this method.
            throw ExceptionCreator.CreateNotImplementedException();
        }

        protected override List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            return new List<TZDateTime>();
        }
    }
}
