/*
 * Carries the editable fields of an appointment together with the target calendar for a save.
 * Whether the save creates or updates depends only on whether UniqueModelID is null. The app
 * date-time properties are derived from StartDateTime and EndDateTime on each read.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.ApplicationControl.Data;

public class SaveAppointmentData : IAppointmentFields
{
	public UniqueModelID UniqueModelID { get; set; } // null for a new appointment
	public ICalendar Calendar { get; set; }
	/// <summary>
	/// True only while UniqueModelID is null. Assigning any id makes the same object describe an
	/// update of that appointment.
	/// </summary>
	public bool IsNew => UniqueModelID == null;

	//IAppointmentFields
	public string Description { get; set; }
	public bool IsMeeting { get; set; }
	public string MeetingUrl { get; set; }
	public bool IsUserOrganizer { get; set; }
	public MeetingPerson Organizer { get; set; }
	public List<MeetingPerson> Invitees { get; set; }
	public string Url { get; set; }
	public RecurrenceType RecurrenceType { get; set; }
	public UniqueModelID RecurrenceSeriesId { get; set; }
	public RecurrenceInfo RecurrenceInfo { get; set; }
	public int? AppointmentCategoryID { get; set; }

	//ICalendarItemFields
	public string Subject { get; set; }
	public string Location { get; set; }
	public TZDateTime StartDateTime { get; set; }
	public TZDateTime EndDateTime { get; set; }
	/// <summary>
	/// Derived on read, so changing StartDateTime or EndDateTime changes these values too.
	/// </summary>
	public AppDateTime AppStartDateTime => StartDateTime.ToAppDateTime();
	public AppDateTime AppEndDateTime => EndDateTime.ToAppDateTime();
	public bool IsAllDay { get; set; }
	public int? ReminderMinutesBeforeStart { get; set; }
	public RsvpType RsvpStatus { get; set; }
}
