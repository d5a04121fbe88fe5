/*
 * Saves a copy of an appointment as a new one. CopyAppointment builds the copy with the requested
 * whole-day flag and start time, and SaveNewAppointment stores it in the original's calendar. The
 * original object is only read, never passed to a save call.
 */
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Appointment
{
  public class SaveDuplicateAppointmentCommand : IRequest
  {
    public IAppointment Original { get; set; }

    public bool TargetIsWholeDay { get; set; }
    public TZDateTime TargetStartDateTime { get; set; }
  }

  public class SaveDuplicateAppointmentCommandHandler : IRequestHandler<SaveDuplicateAppointmentCommand>
  {
    public SaveDuplicateAppointmentCommandHandler(AppointmentDataHelper appointmentDataHelper, AppointmentHelper appointmentHelper)
    {
      _appointmentDataHelper = appointmentDataHelper;
      _appointmentHelper = appointmentHelper;
    }

    public void Handle(SaveDuplicateAppointmentCommand request)
    {
      var newAppointment = _appointmentDataHelper
        .CopyAppointment(request.Original, request.TargetIsWholeDay, request.TargetStartDateTime);

      // The ID returned by SaveNewAppointment is discarded, because this command declares no
      // result.
      _appointmentHelper.SaveNewAppointment(newAppointment, request.Original.Calendar);
    }

    private readonly AppointmentDataHelper _appointmentDataHelper;
    private readonly AppointmentHelper _appointmentHelper;
  }
}
