/*
 * Sets the app badge to the number of unanswered invites, which it gets by sending an
 * InvitesUnansweredCountQuery through the mediator. UpdateBadges hands the work to
 * ThreadHelper.RunInBackground. UpdateBadgesEx catches every exception and passes it to the global
 * handler, so a failed query or badge call is reported there and the badge keeps its old value.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Queries.Invites;

namespace XCalendarApp.ApplicationControl.ApplicationServices;

public class BadgeManager
{
    private readonly IMediator _mediator;
    private readonly IXBadgeManager _xBadgeManager;

    public BadgeManager(IMediator mediator, IXBadgeManager xBadgeManager)
    {
        _mediator = mediator;
        _xBadgeManager = xBadgeManager;
    }

    public async Task UpdateBadges()
    {
        await ThreadHelper.RunInBackground(() =>
        {
            UpdateBadgesEx();
        }, nameof(UpdateBadges));
    }
    
    private void UpdateBadgesEx()
    {
        try
        {
            Logger.LogDebug(Module.Model, $"Start {nameof(UpdateBadges)}");

            var unansweredInvitesQuery = new InvitesUnansweredCountQuery();
            var unansweredInvitesCount = _mediator.Send<InvitesUnansweredCountQuery, int>(unansweredInvitesQuery);
            // A count of zero is passed on as it is.
            _xBadgeManager.SetBadgeCount(unansweredInvitesCount);

            Logger.LogDebug(Module.Model, $"End {nameof(UpdateBadges)}");
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex, nameof(UpdateBadgesEx));
        }
    }
}
