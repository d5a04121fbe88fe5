using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.CalendarItems;

/// <summary>
/// The reply is dallalin item looked up by the given identifier.
/// </summary>
public class CalendarItemFromExpandedQuery : IRequest<ICalendarItem>
{
  public UniqueModelID UniqueModelID { get; }
  public CalendarItemFromExpandedQuery(UniqueModelID uniqueModelID)
  {
    UniqueModelID = uniqueModelID;
  }
}
