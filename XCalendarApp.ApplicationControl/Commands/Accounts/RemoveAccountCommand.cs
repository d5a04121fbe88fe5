/*
 * Removes a calendar account asynchronously. The handler runs the model removal inside
 * SyncManager.RunSyncLockedAction, then refreshes badges, then refreshes scheduling. It awaits
 * each step, so each one starts only after the previous one completes.
 */
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Accounts
{
  public class RemoveAccountCommand : IRequest<Task>
  {
    public ICalendarAccount Account { get; set; }
  }

  public class RemoveAccountCommandHandler : IRequestHandlerAsync<RemoveAccountCommand>
  {
    public RemoveAccountCommandHandler(IModel model, BadgeManager badgeManager, SyncManager syncManager, ScheduleManager scheduleManager)
    {
      _model = (Model.Model) model;
      _badgeManager = badgeManager;
      _syncManager = syncManager;
      _scheduleManager = scheduleManager;
    }

    public async Task Handle(RemoveAccountCommand request, CancellationToken cancellationToken)
    {
      // This is awaited before the refreshes below, so the badge and schedule updates read the
      // model after the account has been removed.
      await _syncManager.RunSyncLockedAction(() =>
      {
        _model.RemoveAccount(request.Account);
      });

      await _badgeManager.UpdateBadges();

      await _scheduleManager.UpdateScheduling();
    }

    private readonly Model.Model _model;
    private readonly BadgeManager _badgeManager;
    private readonly SyncManager _syncManager;
    private readonly ScheduleManager _scheduleManager;
  }
}
