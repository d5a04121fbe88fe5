/*
 * Offers ordinal day choices for recurrence rules, covering days 1 through 31 plus a "last" entry,
 * each with a localized label. It also gives a reduced list of first to fourth and last, and maps
 * a recurrence pattern to the shared choice matching the number it stores.
 */
using XCalendarApp.Common;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class OrdinalDayModel
    {
        /// <summary>
        /// 32 entries, one per OrdinalDayOption value in enum order. ConvertToViewModel depends on
        /// each number appearing exactly once.
        /// </summary>
        public static List<OrdinalDayModel> Instances = new()
        {
            new OrdinalDayModel(OrdinalDayOption.Day1),
            new OrdinalDayModel(OrdinalDayOption.Day2),
            new OrdinalDayModel(OrdinalDayOption.Day3),
            new OrdinalDayModel(OrdinalDayOption.Day4),
            new OrdinalDayModel(OrdinalDayOption.Day5),
            new OrdinalDayModel(OrdinalDayOption.Day6),
            new OrdinalDayModel(OrdinalDayOption.Day7),
            new OrdinalDayModel(OrdinalDayOption.Day8),
            new OrdinalDayModel(OrdinalDayOption.Day9),
            new OrdinalDayModel(OrdinalDayOption.Day10),
            new OrdinalDayModel(OrdinalDayOption.Day11),
            new OrdinalDayModel(OrdinalDayOption.Day12),
            new OrdinalDayModel(OrdinalDayOption.Day13),
            new OrdinalDayModel(OrdinalDayOption.Day14),
            new OrdinalDayModel(OrdinalDayOption.Day15),
            new OrdinalDayModel(OrdinalDayOption.Day16),
            new OrdinalDayModel(OrdinalDayOption.Day17),
            new OrdinalDayModel(OrdinalDayOption.Day18),
            new OrdinalDayModel(OrdinalDayOption.Day19),
            new OrdinalDayModel(OrdinalDayOption.Day20),
            new OrdinalDayModel(OrdinalDayOption.Day21),
            new OrdinalDayModel(OrdinalDayOption.Day22),
            new OrdinalDayModel(OrdinalDayOption.Day23),
            new OrdinalDayModel(OrdinalDayOption.Day24),
            new OrdinalDayModel(OrdinalDayOption.Day25),
            new OrdinalDayModel(OrdinalDayOption.Day26),
            new OrdinalDayModel(OrdinalDayOption.Day27),
            new OrdinalDayModel(OrdinalDayOption.Day28),
            new OrdinalDayModel(OrdinalDayOption.Day29),
            new OrdinalDayModel(OrdinalDayOption.Day30),
            new OrdinalDayModel(OrdinalDayOption.Day31),
            new OrdinalDayModel(OrdinalDayOption.Daylast)
        };

        private OrdinalDayModel(OrdinalDayOption ordinalDay)
        {
            OrdinalDay = ordinalDay;
        }

        /// <summary>
        /// Each value equals its day number so it casts straight to int for matching; Daylast is
        /// -1, so a stored value of -1 selects it.
        /// </summary>
        public enum OrdinalDayOption
        {
            Day1 = 1,
            Day2 = 2,
            Day3 = 3,
            Day4 = 4,
            Day5 = 5,
            Day6 = 6,
            Day7 = 7,
            Day8 = 8,
            Day9 = 9,
            Day10 = 10,
            Day11 = 11,
            Day12 = 12,
            Day13 = 13,
            Day14 = 14,
            Day15 = 15,
            Day16 = 16,
            Day17 = 17,
            Day18 = 18,
            Day19 = 19,
            Day20 = 20,
            Day21 = 21,
            Day22 = 22,
            Day23 = 23,
            Day24 = 24,
            Day25 = 25,
            Day26 = 26,
            Day27 = 27,
            Day28 = 28,
            Day29 = 29,
            Day30 = 30,
            Day31 = 31,
            Daylast = -1
        }

        public OrdinalDayOption OrdinalDay { get; private set; }

        public string Label
        {
            // The resource key swaps "Day" for "Ordinal": Day3 looks up "Ordinal3" and Daylast
            // looks up "Ordinallast".
            get { return Localizer.GetString(OrdinalDay.ToString().Replace("Day", "Ordinal")); }
        }

        /// <summary>
        /// dayValue starts at 1, so a pattern of any other type maps to Day1. Absolute patterns
        /// supply DayOfMonth and relative patterns supply DayOfWeekIndex.
        /// </summary>
        public static OrdinalDayModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            int dayValue = 1;

            if (pattern is RecurrencePatternAbsoluteMonthly)
                dayValue = ((RecurrencePatternAbsoluteMonthly)pattern).DayOfMonth;

            if (pattern is RecurrencePatternRelativeMonthly)
                dayValue = ((RecurrencePatternRelativeMonthly)pattern).DayOfWeekIndex;

            if (pattern is RecurrencePatternAbsoluteYearly)
                dayValue = ((RecurrencePatternAbsoluteYearly)pattern).DayOfMonth;

            if (pattern is RecurrencePatternRelativeYearly)
                dayValue = ((RecurrencePatternRelativeMonthly)(RecurrencePatternRelativeYearly)pattern).DayOfWeekIndex;

            // Single throws when no entry matches, for example for a value of 0 or 32.
            return Instances.Single(od => (int)od.OrdinalDay == dayValue);
        }

        /// <summary>
        /// Returns Day1 to Day4 and Daylast, five entries in Instances order, as a new list built
        /// on each get.
        /// </summary>
        public static List<OrdinalDayModel> InstancesRelativePattern
        {
            get
            {
                return Instances.Where(i =>
                    i.OrdinalDay == OrdinalDayOption.Day1 ||
                    i.OrdinalDay == OrdinalDayOption.Day2 ||
                    i.OrdinalDay == OrdinalDayOption.Day3 ||
                    i.OrdinalDay == OrdinalDayOption.Day4 ||
                    i.OrdinalDay == OrdinalDayOption.Daylast)
                    .ToList();
            }
        }

        public override string ToString()
        {
            return Label;
        }

    }
}
