/*
 * Reply is a Task of meeting people; search criteria are set through public setters, not a
 * constructor.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Model;

public class SearchMeetingContactsQuery : IRequest<Task<List<MeetingPerson>>>
{
	public Guid PreferredCalendarID { get; set; }
	public string SearchText { get; set; }
	public int MaxResults { get; set; }
}
