/*
 * Lists past and answered invites. It asks InvitesHelper for every invite that is not accepted,
 * with no time bound. It then keeps those that have any status other than NotReplied, plus
 * unanswered invites whose end has already passed.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;

namespace XCalendarApp.QueryHandlers.Handlers.Invites;

internal class InvitesHistoryQueryHandler(ViewSettings viewSettings, InvitesHelper invitesHelper) : IRequestHandler<InvitesHistoryQuery, List<InviteDataView>>
{
    private readonly ViewSettings _viewSettings = viewSettings;
    private readonly InvitesHelper _invitesHelper = invitesHelper;

    public List<InviteDataView> Handle(InvitesHistoryQuery request)
    {
        // Now is read once, so every item is compared against the same instant.
        var now = AppDateTime.Now;
        return _invitesHelper.GetInvites(RsvpType.Accept, _viewSettings, null)
            .Where(i => (i.RsvpStatus != RsvpType.NotReplied) || (i.AppEndDateTime < now)).ToList();
    }
}
