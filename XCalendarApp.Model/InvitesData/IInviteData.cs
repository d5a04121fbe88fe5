/*
 * An invitation as listed among the unanswered or declined invites: its ID, app-time span,
 * category, subject, location, organizer name, RSVP status, recurrence flag and respond URL. Only
 * the ID is settable.
 */
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Model.InvitesData
{
    public interface IInviteData
    {
        UniqueModelID UniqueModelID { get; set; }
        
        AppDateTime AppStartDateTime { get; }
        
        AppDateTime AppEndDateTime { get; }
        
        int CategoryID { get; }
        
        string Subject { get; }
        
        string Location { get; }
        
        string OrganizerName { get; }
        
        RsvpType RsvpStatus { get; }

        bool IsRecurrence { get; }

        string RespondUrl { get; }
    }
}
