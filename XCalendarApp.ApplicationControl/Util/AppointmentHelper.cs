/*
 * Saves appointments into the model and then starts a sync with reason UserAction, limited to the
 * calendar involved. Creating returns the id that the model hands back for the new appointment.
 */
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ApplicationControl.Util;

public class AppointmentHelper
{
	private readonly SyncManager _syncManager;
	private readonly Model.Model _model;

	public AppointmentHelper(IModel model, SyncManager syncManager)
	{
		_model = (Model.Model)model;
		_syncManager = syncManager;
	}

	/// <summary>
	/// The sync is requested only after AddAppointment returns, so it runs once the new appointment
	/// is already in the model.
	/// </summary>
	internal UniqueModelID SaveNewAppointment(IAppointmentFields appointment, ICalendar calendar)
	{
		UniqueModelID createdAppointmentId;
		_model.AddAppointment(calendar, appointment, out createdAppointmentId);
		SyncParam syncParam = new(SyncReason.UserAction)
		{
			CalendarToSync = calendar
		};
		_syncManager.StartSync(syncParam);
		return createdAppointmentId;
	}

	internal void SaveExistingAppointment(IAppointmentFields appointment, UniqueModelID uniqueModelID, ICalendar calendar)
	{
		_model.UpdateAppointment(uniqueModelID, appointment, null);

		SyncParam syncParam = new(SyncReason.UserAction)
		{
			CalendarToSync = calendar
		};
		_syncManager.StartSync(syncParam);
	}

	public bool IsOccurrenceOverlappingOther(IAppointment appointment)
	{
		bool isOverlapping = false;

		return isOverlapping;
	}
}
