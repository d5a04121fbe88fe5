using System;

namespace CalDav.iCalendar
{
    /// <summary>
    /// An ATTENDEE or ORGANIZER. Email is the calendar address without its "mailto:" prefix;
    /// ParticipationStatus and Role are the PARTSTAT and ROLE texts, e.g. "ACCEPTED" and
    /// "REQ-PARTICIPANT", or null when not given.
    /// </summary>
    public class Contact
    {
        public string Email { get; set; }
        public string CommonName { get; set; }
        public string ParticipationStatus { get; set; }
        public string Role { get; set; }

        public Contact()
        {
        }

        public Contact(string email, string commonName)
        {
            Email = email;
            CommonName = commonName;
        }

        /// <summary>
        /// Every role but NON-PARTICIPANT takes part; a missing ROLE means REQ-PARTICIPANT.
        /// </summary>
        public bool IsParticipant()
        {
            return !string.Equals(Role, "NON-PARTICIPANT", StringComparison.OrdinalIgnoreCase);
        }

        internal Contact Clone()
        {
            return new Contact(Email, CommonName) { ParticipationStatus = ParticipationStatus, Role = Role };
        }
    }
}
