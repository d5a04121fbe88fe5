/*
 * Records the user's RSVP reply for an appointment identified by its UniqueModelID. It then
 * requests a user-action sync for the calendar of the appointment that the model returns.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Appointment
{
  public class SetAppointmentReplyStatusCommand : IRequest
  {
    public UniqueModelID UniqueModelID { get; set; }
    public RsvpType RsvpType { get; set; }
  }

  public class SetAppointmentReplyStatusCommandHandler : IRequestHandler<SetAppointmentReplyStatusCommand>
  {
    public SetAppointmentReplyStatusCommandHandler(IModel model, SyncManager syncManager)
    {
      _model = (Model.Model) model;
      _syncManager = syncManager;
    }

    public void Handle(SetAppointmentReplyStatusCommand request)
    {
      var appointment = _model.SetAppointmentStatus(request.UniqueModelID, request.RsvpType);

      // When SetAppointmentStatus returns null, no sync is started, because there is no
      // appointment calendar to target.
      if (appointment != null)
      {
        _syncManager.StartSync(new SyncParam(SyncReason.UserAction) { CalendarToSync = appointment.Calendar });
      }
    }

    private readonly Model.Model _model;
    private readonly SyncManager _syncManager;
  }
}
