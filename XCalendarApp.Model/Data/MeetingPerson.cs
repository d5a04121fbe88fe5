/*
 * A meeting organizer or invitee with name, email and RSVP response.
 */
namespace XCalendarApp.Model.Data
{
    public class MeetingPerson
    {
        public string DisplayName { get; set; }

        public string EmailAddress { get; set; }

        public RsvpType Response { get; set; }
    }
}
