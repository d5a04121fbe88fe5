/*
 * Lists the twelve months as shared choices with localized names and finds the one a yearly
 * recurrence pattern uses.
 */
using PrideTia.Apps.ViewModels.Extensions;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class MonthModel
    {
        public static List<MonthModel> Instances = new()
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

        /// <summary>
        /// Instances hold Numbers 1 to 12; Label passes Number to GetMonthName.
        /// </summary>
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
        /// For both yearly pattern types this returns the instance whose Number equals MonthOfYear,
        /// and Single throws when MonthOfYear is outside 1 to 12. Any other pattern type returns
        /// null.
        /// </summary>
        public static MonthModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            if (pattern is RecurrencePatternAbsoluteYearly)
                return Instances.Single(m => m.Number == ((RecurrencePatternAbsoluteYearly)pattern).MonthOfYear);

            if (pattern is RecurrencePatternRelativeYearly)
                return Instances.Single(m => m.Number == ((RecurrencePatternRelativeYearly)pattern).MonthOfYear);

            return null;
        }

        public override string ToString()
        {
            return Label;
        }

    }
}
