/*
 * Lists the kinds of recurrence pattern; Error comes first, so it is value zero and thus the
 * enum's default.
 */
namespace XCalendarApp.Model.Recurrences
{
    public enum RecurrencePatternType
    {
        Error,
        DatesList,
        Daily,
        Weekly,
        AbsoluteMonthly,
        RelativeMonthly,
        AbsoluteYearly,
        RelativeYearly
    }
}
