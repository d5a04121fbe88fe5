/*
 * Deletes an appointment from the model and then requests a user-action sync for the appointment's
 * calendar. Deletion is skipped when the appointment has no UniqueModelID. Any exception from the
 * deletion goes to the exception handler and is not rethrown to the caller, so the sync request
 * still runs in both cases.
 */
using System;

using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Commands.Appointment
{
  public class DeleteAppointmentCommand : IRequest
  {
    public IAppointment Appointment { get; set; }
  }

  public class DeleteAppointmentCommandHandler : IRequestHandler<DeleteAppointmentCommand>
  {
    public DeleteAppointmentCommandHandler(IModel model, IExceptionHandler exceptionHandler, SyncManager syncManager)
    {
      _model = (Model.Model) model;
      _exceptionHandler = exceptionHandler;
      _syncManager = syncManager;
    }

    public void Handle(DeleteAppointmentCommand request)
    {
      var appointment = request.Appointment;

      try
      {
        if (appointment.UniqueModelID != null)
        {
          _model.DeleteAppointment(appointment.UniqueModelID);
        }
      }
      catch (Exception ex)
      {
        _exceptionHandler.HandleUnexpectedError(ex);
      }

      // This sits outside the try, so the calendar is synced even when deletion threw or was
      // skipped.
      _syncManager.StartSync(new SyncParam(SyncReason.UserAction) { CalendarToSync = appointment.Calendar });
    }

    private readonly Model.Model _model;
    private readonly IExceptionHandler _exceptionHandler;
    private readonly SyncManager _syncManager;
  }
}
