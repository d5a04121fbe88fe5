/*
 * Requests location suggestion strings for a search text and a MaxRows count; the reply is a Task
 * of a string list.
 */
using BraneLin.Apps.Common.Mediator;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries.Suggestions;

public class LocationSuggestionsQuery : IRequest<Task<List<string>>>
{
	public LocationSuggestionsQuery(string searchText, int maxRows)
	{
		SearchText = searchText;
		MaxRows = maxRows;
	}

	public string SearchText { get; }
	public int MaxRows { get; }
}
