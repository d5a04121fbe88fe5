/*
 * Offers the "which day" choices for monthly and yearly recurrence editing as fixed shared
 * instances: a plain day, weekday, weekend day and each day of the week. It maps recurrence
 * patterns onto these instances and supplies localized labels for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Model.Recurrences;


namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class DayOfMonthModel
    {
        public static DayOfMonthModel Day = new DayOfMonthModel(RecurrenceDayOfWeekType._day);
        public static DayOfMonthModel Weekday = new DayOfMonthModel(RecurrenceDayOfWeekType._weekday);
        public static DayOfMonthModel Weekendday = new DayOfMonthModel(RecurrenceDayOfWeekType._weekendday);
        public static DayOfMonthModel Monday = new DayOfMonthModel(RecurrenceDayOfWeekType._monday);
        public static DayOfMonthModel Tuesday = new DayOfMonthModel(RecurrenceDayOfWeekType._tuesday);
        public static DayOfMonthModel Wednesday = new DayOfMonthModel(RecurrenceDayOfWeekType._wednesday);
        public static DayOfMonthModel Thursday = new DayOfMonthModel(RecurrenceDayOfWeekType._thursday);
        public static DayOfMonthModel Friday = new DayOfMonthModel(RecurrenceDayOfWeekType._friday);
        public static DayOfMonthModel Saturday = new DayOfMonthModel(RecurrenceDayOfWeekType._saturday);
        public static DayOfMonthModel Sunday = new DayOfMonthModel(RecurrenceDayOfWeekType._sunday);

        /// <summary>
        /// Must stay below the individual fields: static initializers run in textual order, so
        /// placed above them this list would hold nulls.
        /// </summary>
        public static List<DayOfMonthModel> Instances = new List<DayOfMonthModel>
        {
            Day,
            Weekday,
            Weekendday,
            Monday,
            Tuesday,
            Wednesday,
            Thursday,
            Friday,
            Saturday,
            Sunday,
        };

        private DayOfMonthModel(RecurrenceDayOfWeekType dayOption)
        {
            CustomDay = dayOption;
            System.DayOfWeek day;
            // Strips the leading underscore from the enum name and parses it case-insensitively,
            // so "_monday" becomes DayOfWeek.Monday. "_day", "_weekday" and "_weekendday" match no
            // day of the week, so their DayOfWeek stays null.
            if (Enum.TryParse(dayOption.ToString().TrimStart('_'), true, out day)) DayOfWeek = day;
        }

        public RecurrenceDayOfWeekType CustomDay { get; private set; }
        public DayOfWeek? DayOfWeek { get; private set; }

        public string Label
        {
            get
            {
                // Real days of the week use the day-name extension; the three other options use
                // their raw enum name, such as "_weekday", as the localization key.
                return DayOfWeek != null ? DayOfWeek.Value.GetDayName() : Common.Localization.Localizer.GetString(CustomDay.ToString());
            }
        }

        /// <summary>
        /// Absolute patterns always map to Day, while relative patterns map to the instance with
        /// the same day type; First throws if none matches. Any other pattern type returns null.
        /// </summary>
        public static DayOfMonthModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            if (pattern is RecurrencePatternAbsoluteMonthly)
            {
                return Day;
            }
            if (pattern is RecurrencePatternRelativeMonthly)
            {
                return Instances.First(dom => dom.CustomDay == ((RecurrencePatternRelativeMonthly) pattern).RecurrenceDayOfWeekType);
            }
            if (pattern is RecurrencePatternAbsoluteYearly)
            {
                return Day;
            }
            if (pattern is RecurrencePatternRelativeYearly)
            {
                return Instances.First(dom => dom.CustomDay == ((RecurrencePatternRelativeYearly)pattern).RecurrenceDayOfWeekType);
            }
            return null;
        }

        public override string ToString()
        {
            return Label;
        }

    }
}
