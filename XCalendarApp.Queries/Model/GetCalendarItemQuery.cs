/*
 * Synchronous form of GetCalendarItemAsyncQuery; the reply is the item itself.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Model;

public class GetCalendarItemQuery : IRequest<ICalendarItem>
{
	public UniqueModelID UniqueModelID { get; set; }
}
