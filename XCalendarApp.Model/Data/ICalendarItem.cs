/*
 * Adds the item type, a unique model ID and a category to the shared item fields.
 */
namespace XCalendarApp.Model.Data
{
    public interface ICalendarItem : ICalendarItemFields
    {
        CalendarItemType CalendarItemType { get; }

        UniqueModelID UniqueModelID { get; }

        int CategoryID { get; }
    }
}
