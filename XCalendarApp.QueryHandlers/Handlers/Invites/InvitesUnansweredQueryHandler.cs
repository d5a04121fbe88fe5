/*
 * Returns NotReplied invites from displayed calendars that end after the current UTC time, going
 * through InvitesHelper so the view settings' excluded categories are applied.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;

namespace XCalendarApp.QueryHandlers.Handlers.Invites;

/// <summary>
/// Because categories are filtered here, the list can be shorter than the unanswered count
/// handler's total.
/// </summary>
internal class InvitesUnansweredQueryHandler(ViewSettings viewSettings, InvitesHelper invitesHelper) : IRequestHandler<InvitesUnansweredQuery, List<InviteDataView>>
{
    private readonly ViewSettings _viewSettings = viewSettings;
    private readonly InvitesHelper _invitesHelper = invitesHelper;

    public List<InviteDataView> Handle(InvitesUnansweredQuery request)
    {
        // Only NotResponded invites that have not ended yet.
        return _invitesHelper.GetInvites(RsvpType.NotReplied, _viewSettings, UtcDateTime.Now);
    }
}
