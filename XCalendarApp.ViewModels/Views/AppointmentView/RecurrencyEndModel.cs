/*
 * Holds the three ways a recurrence can end, each with a localized label, and picks the shared
 * choice that matches a pattern's Ending.
 */
using XCalendarApp.Common;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ViewModels.Views.AppointmentView
{
    public class RecurrencyEndModel
    {
        public static RecurrencyEndModel AfterXInstances = new RecurrencyEndModel(RecurrencyEndOption.AfterXInstances);
        public static RecurrencyEndModel Never = new RecurrencyEndModel(RecurrencyEndOption.Never);
        public static RecurrencyEndModel OnDate = new RecurrencyEndModel(RecurrencyEndOption.OnDate);

        /// <summary>
        /// The list order is Never, AfterXInstances, OnDate, which differs from the order the
        /// fields above are declared in.
        /// </summary>
        public static List<RecurrencyEndModel> Instances = new()
        {
            Never, AfterXInstances, OnDate
        };

        public RecurrencyEndModel(RecurrencyEndOption recurrencyEnd)
        {
            RecurrencyEnd = recurrencyEnd;
        }

        public enum RecurrencyEndOption
        {
            Never,
            AfterXInstances,
            OnDate
        }

        public string Label
        {
            // The key is "RecurrencePattern" plus the option name, for example
            // "RecurrencePatternOnDate".
            get { return Localizer.GetString("RecurrencePattern" + RecurrencyEnd.ToString()); }
        }

        public RecurrencyEndOption RecurrencyEnd { get; private set; }

        /// <summary>
        /// A null Ending, or one with neither ByDate nor ByNumber set, gives Never. ByDate is
        /// tested first, so an Ending with both set gives OnDate. Each result is one of the shared
        /// static instances.
        /// </summary>
        public static RecurrencyEndModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            var ending = pattern.Ending;
            if (ending == null)
                return Never;
            if (ending.ByDate != null)
                return OnDate;
            if (ending.ByNumber != null)
                return AfterXInstances;
            return Never;
        }

        public override string ToString()
        {
            return Label;
        }

    }
}
