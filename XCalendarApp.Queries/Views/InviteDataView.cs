/*
 * Settable data for one invite, as returned by the invite history and unanswered queries: its item
 * ID, category, flags, times, location, organizer and RSVP status.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries.Views;

public class InviteDataView
{
	public UniqueModelID UniqueModelID { get; set; }
	public int CategoryID { get; set; }
	public bool IsMeeting { get; set; }
	public bool IsRecurrence { get; set; }
	public bool IsUserOrganizer { get; set; }
	public string Location { get; set; }
	public string OrganizerName { get; set; }
	public RsvpType RsvpStatus { get; set; }
	/// <summary>
	/// Start and end use AppDateTime rather than UtcDateTime.
	/// </summary>
	public AppDateTime AppStartDateTime { get; set; }
	public AppDateTime AppEndDateTime { get; set; }
	public string Subject { get; set; }
	public string RespondUrl { get; set; }
}
