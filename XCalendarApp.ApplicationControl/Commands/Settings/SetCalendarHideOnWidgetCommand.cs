/*
 * Stores, per calendar, whether it is hidden on the widget. The model update runs through
 * SyncManager.RunSyncLockedAction, and once that completes, ScheduleManager.UpdateScheduling is
 * awaited. The handler's task therefore finishes only after both steps, in that order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetCalendarHideOnWidgetCommand : IRequest<Task>
  {
    public Guid CalendarID { get; set; }
    public bool HideOnWidget { get; set; }
  }

  /// <summary>
  /// Sets whether dallalin's appointments are hidden on the widget.
  /// </summary>
  public class SetCalendarHideOnWidgetCommandHandler : IRequestHandlerAsync<SetCalendarHideOnWidgetCommand>
  {
    public SetCalendarHideOnWidgetCommandHandler(IModel model, ScheduleManager scheduleManager, SyncManager syncManager)
    {
      _model = (Model.Model) model;
      _scheduleManager = scheduleManager;
      _syncManager = syncManager;
    }

    public async Task Handle(SetCalendarHideOnWidgetCommand request, CancellationToken cancellationToken)
    {
      await _syncManager.RunSyncLockedAction(() =>
      {
        _model.SetCalendarHideOnWidget(request.CalendarID, request.HideOnWidget);
      });
      // This runs after the model change so the scheduling refresh reads the new hide flag for
      // this calendar.
      await _scheduleManager.UpdateScheduling();
    }

    private readonly Model.Model _model;
    private readonly ScheduleManager _scheduleManager;
    private readonly SyncManager _syncManager;
  }
}
