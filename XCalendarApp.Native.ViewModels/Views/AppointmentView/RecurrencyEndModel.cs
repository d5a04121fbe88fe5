/*
 * Offers the three ways a recurrence can end (never, after a number of occurrences, or on a date)
 * as shared instances with localized labels, and picks the one matching a pattern's Ending.
 */
using System.Collections.Generic;

using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.Native.ViewModels.Views.AppointmentView
{
    public class RecurrencyEndModel
    {
        public enum RecurrencyEndOption
        {
            Never = 0,
            AfterXInstances = 1,
            OnDate = 2,
        }

        public static RecurrencyEndModel AfterXInstances = new RecurrencyEndModel(RecurrencyEndOption.AfterXInstances);
        public static RecurrencyEndModel Never = new RecurrencyEndModel(RecurrencyEndOption.Never);
        public static RecurrencyEndModel OnDate = new RecurrencyEndModel(RecurrencyEndOption.OnDate);

        /// <summary>
        /// Sets the display order Never, AfterXInstances, OnDate, which differs from the order of
        /// the fields above; it must stay below them so the fields are already initialized.
        /// </summary>
        public static List<RecurrencyEndModel> Instances = new List<RecurrencyEndModel>()
        {
            Never,
            AfterXInstances,
            OnDate,
        };

        public RecurrencyEndModel(RecurrencyEndOption recurrencyEnd)
        {
            RecurrencyEnd = recurrencyEnd;
        }

        public string Label
        {
            // The localization key is "RecurrencePattern" followed by the enum name, for example
            // "RecurrencePatternOnDate".
            get { return Localizer.GetString("RecurrencePattern" + RecurrencyEnd); }
        }

        public RecurrencyEndOption RecurrencyEnd { get; private set; }

        public static RecurrencyEndModel ConvertToViewModel(RecurrencePatternBase pattern)
        {
            var ending = pattern.Ending;

            // A pattern with no Ending, or with neither ByDate nor ByNumber set, never ends. If
            // both are set, ByDate is checked first and OnDate wins.
            if (ending == null) return Never;

            if (ending.ByDate != null) return OnDate;
            if (ending.ByNumber != null) return AfterXInstances;

            return Never;
        }

        public override string ToString()
        {
            return Label;
        }   
    }
}
