/*
 * Provides the twelve months, numbered 1 to 12, as shared list entries for yearly recurrence
 * editing, labelled with the localized month name, and maps yearly patterns onto them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class MonthModel
    {
        public static List<MonthModel> Instances = new List<MonthModel>()
        {
            new MonthModel(1),
            new MonthModel(2),
            new MonthModel(3),
            new MonthModel(4),
            new MonthModel(5),
            new MonthModel(6),
            new MonthModel(7),
            new MonthModel(8),
            new MonthModel(9),
            new MonthModel(10),
            new MonthModel(11),
            new MonthModel(12),
        };

        public MonthModel(int number)
        {
            Number = number;
        }

        public int Number { get; private set; }

        public string Label
        {
            get { return Number.GetMonthName(); }
        }

        /// <summary>
        /// Yearly patterns map to the month whose Number equals MonthOfYear. Single throws for a
        /// MonthOfYear outside 1–12, and any other pattern type returns null.
        /// </summary>
        public static MonthModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            if (pattern is RecurrencePatternAbsoluteYearly)
            {
                return Instances.Single(m => m.Number == ((RecurrencePatternAbsoluteYearly) pattern).MonthOfYear);
            }
            if (pattern is RecurrencePatternRelativeYearly)
            {
                return Instances.Single(m => m.Number == ((RecurrencePatternRelativeYearly) pattern).MonthOfYear);
            }
            return null;
        }

        public override string ToString()
        {
            return Label;
        }
    }
}
