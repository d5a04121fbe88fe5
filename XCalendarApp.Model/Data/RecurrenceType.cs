/*
 * Marks an appointment as None, a Series, or an Occurence of one.
 */
namespace XCalendarApp.Model.Data
{
    public enum RecurrenceType
    {
        None,
        Series,
        Occurence,
    }
}
