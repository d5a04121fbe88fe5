/*
 * Lists the ordinal-day choices for monthly and yearly recurrences: days 1 to 31 plus "last". It
 * maps a pattern's day of the month, or its week index, onto one of these entries. A subset of the
 * list serves relative patterns, which only use first to fourth and last.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class OrdinalDayModel
    {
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
            /// <summary>
            /// The enum values are the numbers the patterns store, so a pattern's value converts to
            /// an entry directly; -1 stands for the last one.
            /// </summary>
            Daylast = -1,
        }
    
        private OrdinalDayModel(OrdinalDayOption ordinalDay)
        {
            OrdinalDay = ordinalDay;
        }

        public static List<OrdinalDayModel> Instances = new List<OrdinalDayModel>()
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
            new OrdinalDayModel(OrdinalDayOption.Daylast),
        };

        public OrdinalDayOption OrdinalDay { get; private set; }

        public string Label
        {
            // The localization key is the enum name with "Day" replaced by "Ordinal", for example
            // Day3 becomes "Ordinal3" and Daylast becomes "Ordinallast".
            get { return Common.Localization.Localizer.GetString(OrdinalDay.ToString().Replace("Day", "Ordinal")); }
        }

        public static OrdinalDayModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            // Defaults to 1, so any pattern type not listed below maps to Day1.
            int day = 1;
            if (pattern is RecurrencePatternAbsoluteMonthly)
            {
                // Absolute patterns supply a day of the month, for example 15, which maps to
                // Day15.
                day = ((RecurrencePatternAbsoluteMonthly) pattern).DayOfMonth;
            }
            if (pattern is RecurrencePatternRelativeMonthly)
            {
                // Relative patterns supply a week index, where -1 selects Daylast.
                day = ((RecurrencePatternRelativeMonthly) pattern).DayOfWeekIndex;
            }
            if (pattern is RecurrencePatternAbsoluteYearly)
            {
                day = ((RecurrencePatternAbsoluteYearly) pattern).DayOfMonth;
            }
            if (pattern is RecurrencePatternRelativeYearly)
            {
                day = ((RecurrencePatternRelativeYearly) pattern).DayOfWeekIndex;
            }
            // Single throws if the value has no matching entry, for example 0 or 32.
            return Instances.Single(od => (int) od.OrdinalDay == day);
        }

        /// <summary>
        /// Builds a fresh list on each access, holding only first to fourth and last, in the same
        /// order as Instances.
        /// </summary>
        public static List<OrdinalDayModel> InstancesRelativePattern
        {
            get
            {
                return
                    Instances.Where(i =>
                        i.OrdinalDay == OrdinalDayOption.Day1 ||
                        i.OrdinalDay == OrdinalDayOption.Day2 ||
                        i.OrdinalDay == OrdinalDayOption.Day3 ||
                        i.OrdinalDay == OrdinalDayOption.Day4 ||
                        i.OrdinalDay == OrdinalDayOption.Daylast).ToList();
            }
        }

        public override string ToString()
        {
            return Label;
        }
    }
}
