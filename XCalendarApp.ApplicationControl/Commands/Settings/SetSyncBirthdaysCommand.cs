/*
 * Turns birthday syncing on or off for one account, identified by its Guid, by calling the model's
 * SetSyncBirthdays inside SyncManager.RunSyncLockedAction. The handler itself starts no sync and
 * no scheduling update. Its task completes when the locked action does.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetSyncBirthdaysCommand : IRequest<Task>
  {
    public Guid AccountID { get; set; }
    public bool SyncBirthdays { get; set; }
  }

  public class SetSyncBirthdaysCommandHandler : IRequestHandlerAsync<SetSyncBirthdaysCommand>
  {
    public SetSyncBirthdaysCommandHandler(IModel model, SyncManager syncManager)
    {
      _model = (Model.Model) model;
      _syncManager = syncManager;
    }

    public async Task Handle(SetSyncBirthdaysCommand request, CancellationToken cancellationToken)
    {
      await _syncManager.RunSyncLockedAction(() =>
      {
        _model.SetSyncBirthdays(request.AccountID, request.SyncBirthdays);
      });
    }

    private readonly Model.Model _model;
    private readonly SyncManager _syncManager;
  }
}
