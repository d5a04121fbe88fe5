/*
 * Sets the birthday color ID directly on the model. It then awaits
 * ScheduleManager.UpdateScheduling, so the handler's task completes only after scheduling has been
 * refreshed with the new color.
 */
using System.Threading;
using System.Threading.Tasks;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;

namespace XCalendarApp.ApplicationControl.Commands.Settings
{
  public class SetBirthdayColorCommand : IRequest<Task>
  {
    public int ColorID { get; set; }
  }

  public class SetBirthdayColorCommandHandler : IRequestHandlerAsync<SetBirthdayColorCommand>
  {
    public SetBirthdayColorCommandHandler(IModel model, ScheduleManager scheduleManager)
    {
      _model = (Model.Model) model;
      _scheduleManager = scheduleManager;
    }

    public async Task Handle(SetBirthdayColorCommand request, CancellationToken cancellationToken)
    {
      _model.SetBirthdayColorID(request.ColorID);
      await _scheduleManager.UpdateScheduling();
    }

    private readonly Model.Model _model;
    private readonly ScheduleManager _scheduleManager;
  }
}
