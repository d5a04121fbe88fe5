/*
 * Wraps a recurrence pattern with a flag saying whether it is supported and an optional text
 * describing it. The pattern constructor marks null, date-list and error patterns as unsupported
 * and gives the last two a fixed description. Every other pattern type is marked supported with no
 * description. The string constructor makes an unsupported entry that carries only the given text.
 */
namespace XCalendarApp.Model.Recurrences
{
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;

    public class RecurrenceInfo
    {
        #region Constructors

        public RecurrenceInfo()
        {
            // Empty constructor
        }

        public RecurrenceInfo(string recurrenceDescription, TZDateTime recurrenceEndDate)
        {
            RecurrenceSupported = false;
            RecurrenceDescription = recurrenceDescription;
        }

        public RecurrenceInfo(RecurrencePatternBase recurrencePattern)
        {
            this.Pattern = recurrencePattern;

            // A null pattern is unsupported and leaves RecurrenceDescription null, because neither
            // of the inner checks matches it.
            if (recurrencePattern == null || recurrencePattern.PatternType == RecurrencePatternType.DatesList ||
                recurrencePattern.PatternType == RecurrencePatternType.Error)
            {
                RecurrenceSupported = false;

                if (recurrencePattern != null && recurrencePattern.PatternType == RecurrencePatternType.DatesList)
                {
                    RecurrenceDescription = "A list of dates";
                }

                if (recurrencePattern != null && recurrencePattern.PatternType == RecurrencePatternType.Error)
                {
                    RecurrenceDescription = "Error";
                }
            }
            else
            {
                RecurrenceSupported = true;
                RecurrenceDescription = null;
            }
        }

        #endregion

        #region Properties

        public bool RecurrenceSupported { get; set; }

        public string RecurrenceDescription { get; set; }

        public RecurrencePatternBase Pattern { get; set; }

        #endregion
    }
}
