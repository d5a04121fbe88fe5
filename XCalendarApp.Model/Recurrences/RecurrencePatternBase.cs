/*
 * Defines the shared machinery for recurrence patterns. Subclasses supply the first on-pattern
 * start, the end of a count-based series and the generated starts within a range.
 * GetRecurrenceEndDate and ExpandRecurrenceStartDates first align the start through
 * GetPatternStartDateTime, then call the subclass, then merge IncludedDates; expansion also
 * removes ExcludedDates by exact start match. Both return no result for start years outside 1850
 * to 2100. Both catch any exception, pass it to GlobalExceptionHandler and return null or an empty
 * list. The XmlInclude attributes let XmlSerializer write and read the listed subclasses through a
 * base-typed member.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Serialization;
using XCalendarApp.Common.DateTimes;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    [XmlInclude(typeof(RecurrencePatternDaily))]
    [XmlInclude(typeof(RecurrencePatternWeekly))]
    [XmlInclude(typeof(RecurrencePatternAbsoluteMonthly))]
    [XmlInclude(typeof(RecurrencePatternRelativeMonthly))]
    [XmlInclude(typeof(RecurrencePatternAbsoluteYearly))]
    [XmlInclude(typeof(RecurrencePatternRelativeYearly))]
    public abstract class RecurrencePatternBase
    {
        /// <summary>
        /// Pairs an occurrence start with its end, computed once as start plus the appointment
        /// duration.
        /// </summary>
        public struct TZStartEndDateTime
        {
            public TZStartEndDateTime(TZDateTime start, TimeSpan appointmentDuration)
            {
                this.Start = start;
                this.End = start.Add(appointmentDuration);
            }


            public TZDateTime Start;

            public TZDateTime End;
        }


        public abstract TZDateTime GetPatternStartDateTime(TZDateTime startDateTime);

        
        protected abstract TZDateTime GetRecurrenceEndDateByNumber(TZDateTime startDateTime, int byNumber);

        protected abstract List<TZDateTime> ExpandRecurrenceStartDatesEx(TZDateTime startDateTime, TimeSpan appointmentDuration, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate);

        /// <summary>
        /// Makes IncludedDates and ExcludedDates start as empty lists; the parameterless subclass
        /// constructors reach this one as well.
        /// </summary>
        public RecurrencePatternBase()
        {
            this.IncludedDates = new List<TZDateTime>();
            this.ExcludedDates = new List<TZDateTime>();
        }

        public RecurrencePatternBase(RecurrencePatternType patternType, int interval, RecurrencePatternEnding ending, DayOfWeek firstDayOfWeek)
            : this()
        {
            this.PatternType = patternType;
            this.Interval = interval;
            this.Ending = ending;
            this.FirstDayOfWeek = firstDayOfWeek;
        }

        protected DayOfWeek FirstDayOfWeek
        {
            get;
            set;
        }

        public RecurrencePatternType PatternType
        {
            get;
            set;
        }

        public int Interval
        {
            get;
            set;
        }

        public RecurrencePatternEnding Ending
        {
            get;
            set;
        }

        public List<TZDateTime> IncludedDates
        {
            get;
            set;
        }

        public List<TZDateTime> ExcludedDates
        {
            get;
            set;
        }

        protected bool RecurrenceEndedByDate(TZDateTime appointmentStartDateTime)
        {
            if (this.Ending != null && this.Ending.ByDate.HasValue)
            {
                // Only an occurrence whose Date is later than ByDate stops the series, so an
                // occurrence on the ByDate day itself is still produced.
                return appointmentStartDateTime.Date > this.Ending.ByDate.Value;
            }

            return false;
        }

        protected bool RecurrenceEndedByNumber(int occurenceNumber)
        {
            if (this.Ending != null && this.Ending.ByNumber.HasValue)
            {
                // occurenceNumber is the count of occurrences produced so far, starting at 1. With
                // ByNumber 3, this turns true at the third occurrence, so the loops stop right
                // after handling it.
                return occurenceNumber >= this.Ending.ByNumber.Value;
            }

            return false;
        }

        protected bool AppointmentIsInRange(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate, TZDateTime appointmentStartDateTime, TZDateTime appointmentEndDateTime)
        {
            return DateTimeRange.IsInRange(appointmentStartDateTime, appointmentEndDateTime, rangeStartDate, rangeEndDate);
        }

        protected bool CurrentDateBeforeEnd(TZDateTime currentDateTime, UtcDateTime rangeEndDate)
        {
            // When IsValidTime reports false, the UTC conversion is skipped and only years are
            // compared. The loop then continues until the current year passes the year of
            // rangeEndDate.
            if (currentDateTime.IsValidTime())
            {
                return currentDateTime.ToUtcDateTime() <= rangeEndDate;
            }
            else
            {
                return currentDateTime.Year <= rangeEndDate.Year;
            }
        }

        public TZDateTime? GetRecurrenceEndDate(TZDateTime startDateTime, TimeSpan appointmentDuration)
        {
            try
            {
                if (this.Ending == null)
                {
                    return null;
                }

                // MinValue marks that neither ending kind was set. It is turned into an
                // ArgumentException below, which the catch reports and answers with null.
                TZDateTime result = TZDateTime.MinValue;

                if (this.Ending.ByDate != null)
                {
                    result = this.Ending.ByDate.Value;
                }

                // When both ending kinds are set, the count-based end replaces the date-based one.
                if (this.Ending.ByNumber != null)
                {
                    if (startDateTime.Year > 2100 || startDateTime.Year < 1850)
                    {
                        return null;
                    }

                    // The count is measured from the aligned start, so an off-pattern original
                    // start does not use up one of the counted occurrences.
                    TZDateTime tzdtTempStart = this.GetPatternStartDateTime(startDateTime);
                    result = this.GetRecurrenceEndDateByNumber(tzdtTempStart, this.Ending.ByNumber.Value);
                }

                if (result == TZDateTime.MinValue)
                {
                    throw new ArgumentException();
                }

                // An included date later than the computed end pushes the end out to that date.
                if (this.IncludedDates.Count > 0)
                {
                    var maxInclude = this.IncludedDates.Max();

                    if (maxInclude > result) result = maxInclude;
                }

                // Adding the duration makes the result the end of the last occurrence, not its
                // start.
                result = result.Add(appointmentDuration);

                return result;
            }
            catch (Exception exception)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exception);

                return null;
            }
        }

        public List<TZStartEndDateTime> ExpandRecurrenceStartDates(TZDateTime startDateTime, TZDateTime endDateTime, UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            try
            {
                // Every occurrence gets this same length; for example, 09:00 to 10:30 gives 1.5
                // hours for each one.
                TimeSpan appointmentDuration = endDateTime - startDateTime;

                if (startDateTime.Year > 2100 || startDateTime.Year < 1850)
                {
                    return new List<TZStartEndDateTime>();
                }

                List<TZStartEndDateTime> returnResult = new List<TZStartEndDateTime>();

                TZDateTime tzdtTempStart = this.GetPatternStartDateTime(startDateTime);
                // When alignment moved the start, the original start is still emitted once as its
                // own occurrence, ahead of the pattern's occurrences.
                if (tzdtTempStart != startDateTime)  
                {
                    if (AppointmentIsInRange(rangeStartDate, rangeEndDate, startDateTime, startDateTime.Add(appointmentDuration)))
                    {
                        returnResult.Add(new TZStartEndDateTime(startDateTime, appointmentDuration));
                    }
                }

                List<TZStartEndDateTime> expResult = this.ExpandRecurrenceStartDatesEx(tzdtTempStart, appointmentDuration, rangeStartDate, rangeEndDate).Select(s => new TZStartEndDateTime(s, appointmentDuration)).ToList();

                returnResult.AddRange(expResult);

                foreach (TZDateTime includeDateTime in this.IncludedDates)
                {
                    TZDateTime appointmentStartDateTime = includeDateTime;
                    TZDateTime appointmentEndDateTime = appointmentStartDateTime.Add(appointmentDuration);

                    // An included date is added only when it is in range and no occurrence already
                    // has that exact start, so an included date the pattern also produces appears
                    // once.
                    if (AppointmentIsInRange(rangeStartDate, rangeEndDate, appointmentStartDateTime, appointmentEndDateTime)
                        && !returnResult.Any(se => se.Start == appointmentStartDateTime))
                    {
                        returnResult.Add(new TZStartEndDateTime(appointmentStartDateTime, appointmentDuration));
                    }
                }

                // Runs after inclusion, so a date in both lists is removed. Matching is by exact
                // start, so an exclusion with a different time of day removes nothing.
                foreach (TZDateTime dt in this.ExcludedDates)
                {
                    returnResult.RemoveAll(se => se.Start == dt);
                }

                return returnResult;
            }
            catch (Exception exception)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exception);

                return new List<TZStartEndDateTime>();
            }
        }

        /// <summary>
        /// Accepts any pattern by default; a subclass may override this to report a problem through
        /// errorMessage.
        /// </summary>
        public virtual bool Validate(out string errorMessage)
        {
            errorMessage = null;
            return true;
        }
    }
}
