/*
 * Passes the preferred calendar, the search text and the result limit to the model's async contact
 * search, and returns its list. The cancellation token is not passed on to the model.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.QueryHandlers.Handlers.Model;

internal class SearchMeetingContactsQueryHandler(IModel model) : IRequestHandlerAsync<SearchMeetingContactsQuery, List<MeetingPerson>>
{
    private readonly global::XCalendarApp.Model.Model _model = (global::XCalendarApp.Model.Model)model;

    public async Task<List<MeetingPerson>> Handle(SearchMeetingContactsQuery request, CancellationToken cancellationToken)
    {
        return await _model.SearchMeetingContacts(request.PreferredCalendarID, request.SearchText, request.MaxResults);
    }
}
