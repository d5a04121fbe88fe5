/*
 * Provides fixed shared choices for the day part of monthly and yearly recurrence rules: a plain
 * day, a weekday, a weekend day or a named day of the week, each with a localized label. It also
 * maps a recurrence pattern to its matching choice.
 */
using PrideTia.Apps.ViewModels.Extensions;
using XCalendarApp.Common;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class DayOfMonthModel
    {
        public static DayOfMonthModel Day = new DayOfMonthModel(RecurrenceDayOfWeekType.Day); // Day is not a DayOfWeek, no value
        public static DayOfMonthModel Weekday = new DayOfMonthModel(RecurrenceDayOfWeekType.Weekday); // Day is not a DayOfWeek, no value
        public static DayOfMonthModel Weekendday = new DayOfMonthModel(RecurrenceDayOfWeekType.WeekendDay); // Day is not a DayOfWeek, no value
        public static DayOfMonthModel Monday = new DayOfMonthModel(RecurrenceDayOfWeekType.Monday);
        public static DayOfMonthModel Tuesday = new DayOfMonthModel(RecurrenceDayOfWeekType.Tuesday);
        public static DayOfMonthModel Wednesday = new DayOfMonthModel(RecurrenceDayOfWeekType.Wednesday);
        public static DayOfMonthModel Thursday = new DayOfMonthModel(RecurrenceDayOfWeekType.Thursday);
        public static DayOfMonthModel Friday = new DayOfMonthModel(RecurrenceDayOfWeekType.Friday);
        public static DayOfMonthModel Saturday = new DayOfMonthModel(RecurrenceDayOfWeekType.Saturday);
        public static DayOfMonthModel Sunday = new DayOfMonthModel(RecurrenceDayOfWeekType.Sunday);

        /// <summary>
        /// Static fields initialize in textual order, so the ten fields above are already built
        /// when this list is filled; declaring it above them would fill it with nulls.
        /// </summary>
        public static List<DayOfMonthModel> Instances = new()
        {
            Day, Weekday, Weekendday, Monday, Tuesday, Wednesday, Thursday, Friday, Saturday, Sunday
        };

        private DayOfMonthModel(RecurrenceDayOfWeekType dayOption)
        {
            CustomDay = dayOption;

            // Enum.TryParse matches by name, so Monday parses to DayOfWeek.Monday. Day, Weekday
            // and WeekendDay match no DayOfWeek name and leave DayOfWeek null.
            if (Enum.TryParse(dayOption.ToString(), out DayOfWeek tempDay))
            {
                DayOfWeek = tempDay;
            }
        }

        public RecurrenceDayOfWeekType CustomDay { get; private set; }

        public DayOfWeek? DayOfWeek { get; private set; }

        /// <summary>
        /// Named weekdays use the day-name extension. The other three look up a localized string
        /// keyed by their enum name, for example "Weekday".
        /// </summary>
        public string Label
        {
            get
            {
                if (DayOfWeek.HasValue)
                {
                    return DayOfWeek.Value.GetDayName();
                }

                return Localizer.GetString(CustomDay.ToString());
            }
        }

        /// <summary>
        /// Absolute patterns map to Day. Relative patterns return the instance whose CustomDay
        /// equals the pattern's RecurrenceDayOfWeekType, and First throws if none matches. Any
        /// other pattern type gives null.
        /// </summary>
        public static DayOfMonthModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            if (pattern is RecurrencePatternAbsoluteMonthly)
                return Day;

            if (pattern is RecurrencePatternRelativeMonthly)
                return Instances.First(dom => dom.CustomDay == ((RecurrencePatternRelativeMonthly)pattern).RecurrenceDayOfWeekType);

            if (pattern is RecurrencePatternAbsoluteYearly)
                return Day;

            if (pattern is RecurrencePatternRelativeYearly)
                return Instances.First(dom => dom.CustomDay == ((RecurrencePatternRelativeMonthly)(RecurrencePatternRelativeYearly)pattern).RecurrenceDayOfWeekType);

            return null;
        }

        public override string ToString()
        {
            return Label;
        }

    }
}
