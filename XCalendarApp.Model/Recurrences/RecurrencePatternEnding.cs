/*
 * Holds how a series ends: ByDate limits occurrences by date and ByNumber by count. Either may be
 * null, and when both are set the count takes precedence in GetRecurrenceEndDate.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Recurrences
{
    public class RecurrencePatternEnding
    {
        public RecurrencePatternEnding()
        {
        }

        public RecurrencePatternEnding(TZDateTime byDate)
        {
            this.ByDate = byDate;
        }

        public RecurrencePatternEnding(int byNumber)
        {
            this.ByNumber = byNumber;
        }

        public TZDateTime? ByDate
        {
            get;
            set;
        }

        public int? ByNumber
        {
            get;
            set;
        }
    }
}
