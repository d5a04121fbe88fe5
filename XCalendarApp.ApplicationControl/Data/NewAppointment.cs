/*
 * Holds the fields of an appointment being created or copied as a plain IAppointment object that
 * AppointmentDataHelper fills in and returns. The app date-time properties are derived from the
 * time-zone-aware start and end on every read.
 */
using PrideTia.Apps.Model.Domain.Sync;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using static BraneLin.Apps.Common.ExceptionHandling.ExceptionCreator;

namespace XCalendarApp.ApplicationControl.Data;

public class NewAppointment : IAppointment
{
	public string Subject { get; set; }
	public TZDateTime StartDateTime { get; set; }
	public TZDateTime EndDateTime { get; set; }
	/// <summary>
	/// Recomputed from StartDateTime on each read, so it follows any later change to the start; the
	/// same holds for AppEndDateTime.
	/// </summary>
	public AppDateTime AppStartDateTime => StartDateTime.ToAppDateTime();
	public AppDateTime AppEndDateTime => EndDateTime.ToAppDateTime();
	public bool IsAllDay { get; set; }
	public string Location { get; set; }
	public string Description { get; set; }
	public Guid AccountID { get; set; }
	public int? AppointmentCategoryID { get; set; }
	public ICalendar Calendar { get; set; }
	public CalendarItemType CalendarItemType { get; set; }
	public int CategoryID { get; set; }
	/// <summary>
	/// Flag set built up with Set calls; CopyAppointment switches individual features on one bit at
	/// a time.
	/// </summary>
	public AppointmentSupportedType Enabled { get; set; }
	/// <summary>
	/// Left null by the GetNewAppointmentData overloads. CopyAppointmentFields assigns a fresh
	/// list.
	/// </summary>
	public List<MeetingPerson> Invitees { get; set; }
	public bool IsMeeting { get; set; }
	public string MeetingUrl { get; set; }
	public bool IsRecurrence { get; set; }
	public bool IsUserOrganizer { get; set; }
	public MeetingPerson Organizer { get; set; }
	public string ReadOnlyReason { get; set; }
	public TZDateTime? RecurrenceEndDate { get; set; }
	public RecurrenceInfo RecurrenceInfo { get; set; }
	public UniqueModelID RecurrenceSeriesId { get; set; }
	public RecurrenceType RecurrenceType { get; set; }
	public int? ReminderMinutesBeforeStart { get; set; }
	public RsvpType RsvpStatus { get; set; }
	public SyncOperation SyncOperation { get; set; }
	public AppointmentSyncStatus SyncStatus { get; set; }
	public string SyncStatusMessage { get; set; }
	public UniqueModelID UniqueModelID { get; set; }
	public string Url { get; set; }

	public string GetRecurrenceDebugData() => throw CreateNotImplementedException();

	public bool IsInDateRange(UtcDateTime startDate, UtcDateTime endDate) => throw CreateNotImplementedException();
}
