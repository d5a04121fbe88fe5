/*
 * Wraps a list of ByDay entries and checks whether their days form a known pattern (all seven
 * days, Monday to Friday, or Saturday and Sunday) and whether every entry shares one occurrence
 * number. Each pattern check sorts the entries' days and compares them in order with a fixed list,
 * so extra or repeated days make it false.
 */
using CalDav.iCalendar;
using System;
using System.Collections.Generic;
using System.Linq;

namespace XCalendarApp.ICal
{
    public class ByDayList : List<ByDay>
    {
        private bool isDayList(List<DayOfWeek> dayList)
        {
            // Sorting makes entry order irrelevant, but each expected list must follow enum order
            // with Sunday first; SequenceEqual also compares length, so Monday listed twice fails.
            return this.Select(bd => bd.DayOfWeek).OrderBy(bd => bd).ToList().SequenceEqual(dayList);
        }
        public bool IsEveryDay
        {
            get
            {
                var dayList = new List<DayOfWeek>();
                dayList.Add(DayOfWeek.Sunday);
                dayList.Add(DayOfWeek.Monday);
                dayList.Add(DayOfWeek.Tuesday);
                dayList.Add(DayOfWeek.Wednesday);
                dayList.Add(DayOfWeek.Thursday);
                dayList.Add(DayOfWeek.Friday);
                dayList.Add(DayOfWeek.Saturday);
                return isDayList(dayList);
            }
        }
        public bool IsWeekdays
        {
            get
            {
                var weekDayList = new List<DayOfWeek>();
                weekDayList.Add(DayOfWeek.Monday);
                weekDayList.Add(DayOfWeek.Tuesday);
                weekDayList.Add(DayOfWeek.Wednesday);
                weekDayList.Add(DayOfWeek.Thursday);
                weekDayList.Add(DayOfWeek.Friday);
                return isDayList(weekDayList);
            }
        }
        public bool IsWeekendDag
        {
            get
            {
                var weekendList = new List<DayOfWeek>();
                weekendList.Add(DayOfWeek.Sunday);
                weekendList.Add(DayOfWeek.Saturday);
                return isDayList(weekendList);
            }
        }
        public int? SameOccurence
        {
            get
            {
                if (this.Count == 0)
                {
                    return null;
                }
                // Example: occurrence numbers 2 and 2 return 2, while 1 and 3 return null.
                var firstOccurenceNumber = this.First().OccurenceNumber;
                if (this.All(bd => bd.OccurenceNumber == firstOccurenceNumber))
                {
                    return firstOccurenceNumber;
                }
                return null;
            }
        }
    }
}
