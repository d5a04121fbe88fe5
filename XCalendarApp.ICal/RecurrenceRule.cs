/*
 * Defines a weekday paired with an optional occurrence number, and an enum of frequency kinds with
 * fixed integer values.
 */
using System;

namespace XCalendarApp.ICal
{
    public struct ByDay
    {
        public int? OccurenceNumber;
        public DayOfWeek DayOfWeek;
    }

    public enum FrequencyType
    {
        Error = -1,

        /// <summary>
        /// Being zero, this is the value of any FrequencyType field that is never assigned.
        /// </summary>
        Unsupported = 0,

        Daily = 1,

        Weekly = 2,

        Monthly = 3,

        Yearly = 4,

        RDate = 5
    }
}
