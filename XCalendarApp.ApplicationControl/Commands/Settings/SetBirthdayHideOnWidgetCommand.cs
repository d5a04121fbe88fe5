/*
 * Toggles hiding birthdays on the widget. The flag is written to ApplicationSettings rather than
 * to the model, and scheduling is then refreshed and awaited.
 */
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetBirthdayHideOnWidgetCommand : IRequest<Task>
  {
    public bool HideOnWidget { get; set; }
  }

  public class SetBirthdayHideOnWidgetCommandHandler : IRequestHandlerAsync<SetBirthdayHideOnWidgetCommand>
  {
    public SetBirthdayHideOnWidgetCommandHandler(ApplicationSettings applicationSettings, ScheduleManager scheduleManager)
    {
      _applicationSettings = applicationSettings;
      _scheduleManager = scheduleManager;
    }

    public async Task Handle(SetBirthdayHideOnWidgetCommand request, CancellationToken cancellationToken)
    {
      // This is written before UpdateScheduling so the refresh sees the new setting. The handler's
      // task completes only once that refresh is done.
      _applicationSettings.HideBirthdaysOnWidget = request.HideOnWidget;
      await _scheduleManager.UpdateScheduling();
    }

    private readonly ApplicationSettings _applicationSettings;
    private readonly ScheduleManager _scheduleManager;
  }
}
