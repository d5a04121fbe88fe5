/*
 * Shows or hides a calendar by passing its Guid and the new display flag to the model inside
 * SyncManager.RunSyncLockedAction. The handler's task completes when that action does. No badge or
 * scheduling refresh follows, unlike in the category and widget handlers.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetCalendarDisplayCommand : IRequest<Task>
  {
    public Guid CalendarID { get; set; }
    public bool NewDisplay { get; set; }
  }

  /// <summary>
  /// Turns display of dallalin on or off.
  /// </summary>
  public class SetCalendarDisplayCommandHandler : IRequestHandlerAsync<SetCalendarDisplayCommand>
  {
    public SetCalendarDisplayCommandHandler(IModel model, SyncManager syncManager)
    {
      _model = (Model.Model) model;
      _syncManager = syncManager;
    }

    public async Task Handle(SetCalendarDisplayCommand request, CancellationToken cancellationToken)
    {
      await _syncManager.RunSyncLockedAction(() =>
      {
        _model.SetCalendarDisplay(request.CalendarID, request.NewDisplay);
      });
    }

    private readonly Model.Model _model;
    private readonly SyncManager _syncManager;
  }
}
