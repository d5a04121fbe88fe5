/*
 * Requests calendar items that match a search text, carrying a Future flag and a maximum result
 * count, all set only at construction.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.CalendarItems;

public class SearchCalendarItemsQuery : IRequest<List<ICalendarItem>>
{
	public SearchCalendarItemsQuery(string queryText, bool future, int maxResults)
	{
		QueryText = queryText;
		Future = future;
		MaxResults = maxResults;
	}
	
	public string QueryText { get; }
	public bool Future { get; }
	public int MaxResults { get; }
}
