/*
 * Saves edited appointment data and returns its UniqueModelID. New data goes through
 * AppointmentHelper.SaveNewAppointment, and the ID it returns is passed back. Existing data goes
 * through SaveExistingAppointment, and the ID already on the data is returned unchanged.
 */
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.ApplicationControl.Util;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Appointment
{
  public class SaveAppointmentCommand : IRequest<UniqueModelID>
  {
    public SaveAppointmentData Appointment { get; set; }
  }

  public class SaveAppointmentCommandHandler : IRequestHandler<SaveAppointmentCommand, UniqueModelID>
  {
    public SaveAppointmentCommandHandler(AppointmentHelper appointmentHelper)
    {
      _appointmentHelper = appointmentHelper;
    }

    public UniqueModelID Handle(SaveAppointmentCommand request)
    {
      var editedAppointment = request.Appointment;

      UniqueModelID newModelID;
      // IsNew picks the branch. For existing data, the request must already carry the
      // UniqueModelID, because that ID is both the save target and the result.
      if (editedAppointment.IsNew)
      {
        newModelID = _appointmentHelper.SaveNewAppointment(editedAppointment, editedAppointment.Calendar);
      }
      else
      {
        _appointmentHelper.SaveExistingAppointment(editedAppointment, editedAppointment.UniqueModelID,
          editedAppointment.Calendar);
        newModelID = editedAppointment.UniqueModelID;
      }

      return newModelID;
    }

    private readonly AppointmentHelper _appointmentHelper;
  }
}
