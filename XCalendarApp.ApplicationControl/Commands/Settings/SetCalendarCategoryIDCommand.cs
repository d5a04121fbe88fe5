/*
 * Changes the category ID of the calendar whose Guid is given. The model update is wrapped in
 * SyncManager.RunSyncLockedAction and awaited first, so UpdateScheduling starts only after the
 * category has been set. The task returned by Handle completes after both steps, in that order.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetCalendarCategoryIDCommand : IRequest<Task>
  {
    public Guid CalendarID { get; set; }
    public int CategoryID { get; set; }
  }

  /// <summary>
  /// Assigns a category to dallalin and then refreshes scheduling.
  /// </summary>
  public class SetCalendarCategoryIDCommandHandler : IRequestHandlerAsync<SetCalendarCategoryIDCommand>
  {
    public SetCalendarCategoryIDCommandHandler(IModel model, ScheduleManager scheduleManager, SyncManager syncManager)
    {
      _model = (Model.Model)model;
      _scheduleManager = scheduleManager;
      _syncManager = syncManager;
    }

    public async Task Handle(SetCalendarCategoryIDCommand request, CancellationToken cancellationToken)
    {
      await _syncManager.RunSyncLockedAction(() =>
      {
        _model.SetCalendarCategoryID(request.CalendarID, request.CategoryID);
      });
      await _scheduleManager.UpdateScheduling();
    }

    private readonly Model.Model _model;
    private readonly ScheduleManager _scheduleManager;
    private readonly SyncManager _syncManager;
  }
}
