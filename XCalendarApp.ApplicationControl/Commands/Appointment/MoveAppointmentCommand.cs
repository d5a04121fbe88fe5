/*
 * Moves an appointment to a new start time or whole-day state. The handler builds a copy with the
 * target values through AppointmentDataHelper.CopyAppointment. It then saves that copy with
 * SaveExistingAppointment, using the original's UniqueModelID and calendar rather than
 * SaveNewAppointment.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Appointment
{
  public class MoveAppointmentCommand : IRequest
  {
    public IAppointment Appointment { get; set; }

    public bool TargetIsWholeDay { get; set; }
    public TZDateTime TargetStartDateTime { get; set; }
  }

  public class MoveAppointmentCommandHandler : IRequestHandler<MoveAppointmentCommand>
  {
    public MoveAppointmentCommandHandler(AppointmentDataHelper appointmentDataHelper, AppointmentHelper appointmentHelper)
    {
      _appointmentDataHelper = appointmentDataHelper;
      _appointmentHelper = appointmentHelper;
    }

    public void Handle(MoveAppointmentCommand request)
    {
      var original = request.Appointment;

      var newAppointment = _appointmentDataHelper
        .CopyAppointment(original, request.TargetIsWholeDay, request.TargetStartDateTime);

      // Passing the original ID and calendar is what separates a move from
      // SaveDuplicateAppointmentCommand, which saves the same kind of copy through
      // SaveNewAppointment.
      _appointmentHelper.SaveExistingAppointment(newAppointment, original.UniqueModelID, original.Calendar);
    }

    private readonly AppointmentDataHelper _appointmentDataHelper;
    private readonly AppointmentHelper _appointmentHelper;
  }
}
