/*
 * Changes how many months of past appointment data are kept. The handler stores the new limit in
 * ApplicationSettings and moves the model's expanded start date back that many months from today
 * in UTC. It then clears history through SyncManager.RunSyncLockedAction and starts a user-action
 * sync with no calendar set. Any exception along the way, including one after the await, goes to
 * HandleUnexpectedErrorFatal.
 */
using System;

using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetAppointmentHistoryCommand : IRequest
  {
    public int MaxMonths { get; set; }
  }

  public class SetAppointmentHistoryCommandHandler : IRequestHandler<SetAppointmentHistoryCommand>
  {
    public SetAppointmentHistoryCommandHandler(IModel model, IExceptionHandler exceptionHandler, SyncManager syncManager, ApplicationSettings applicationSettings)
    {
      _model = (Model.Model) model;
      _exceptionHandler = exceptionHandler;
      _syncManager = syncManager;
      _applicationSettings = applicationSettings;
    }

    public async void Handle(SetAppointmentHistoryCommand request)
    {
      try
      {
        _applicationSettings.MaxHistoryDataInMonths = request.MaxMonths;
        // This reads the setting just written and negates it to step backwards. For example,
        // MaxMonths 6 makes the start date today minus six months.
        _model.UpdateExpandedStartDateTime(UtcDateTime.Today.AddMonths(_applicationSettings.MaxHistoryDataInMonths*-1));

        await _syncManager.RunSyncLockedAction(() =>
        {
          _model.ResetHistory();
        });

        _syncManager.StartSync(new SyncParam(SyncReason.UserAction));
      }
      catch (Exception ex)
      {
        _exceptionHandler.HandleUnexpectedErrorFatal(ex);
      }
    }

    private readonly Model.Model _model;
    private readonly IExceptionHandler _exceptionHandler;
    private readonly SyncManager _syncManager;
    private readonly ApplicationSettings _applicationSettings;
  }
}
