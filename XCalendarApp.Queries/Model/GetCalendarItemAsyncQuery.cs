/*
 * The reply is itself a Task that yields one calendar item.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Model;

public class GetCalendarItemAsyncQuery : IRequest<Task<ICalendarItem>>
{
	public UniqueModelID UniqueModelID { get; set; }
}
