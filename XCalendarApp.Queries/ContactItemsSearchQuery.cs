/*
 * Requests a list of meeting people for an account ID, search text and maximum result count, each
 * read-only after the constructor sets it.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries;

public class ContactItemsSearchQuery : IRequest<List<MeetingPerson>>
{
	public ContactItemsSearchQuery(Guid accountID, string searchText, int maxResults)
	{
		AccountID = accountID;
		SearchText = searchText;
		MaxResults = maxResults;
	}

	public Guid AccountID { get; }
	public string SearchText { get; }
	public int MaxResults { get; }
}
