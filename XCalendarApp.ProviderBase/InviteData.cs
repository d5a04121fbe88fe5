/*
 * Holds one invitation's display values as plain settable properties with no logic, so nothing is
 * derived or validated here.
 */
namespace XCalendarApp.ProviderBase
{
    using Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;
    using Model.Data;
    using Model.InvitesData;

    /// <summary>
    /// Plain data holder for one invitation as shown to the user.
    /// </summary>
    public class InviteData : IInviteData
    {
        /// <summary>
        /// Unset properties keep their type defaults, such as null strings, a zero CategoryID and
        /// false flags.
        /// </summary>
        public UniqueModelID UniqueModelID { get; set; }

        public int CategoryID { get; set; }

        public bool IsMeeting { get; set; }

        public bool IsRecurrence { get; set; }

        public bool IsUserOrganizer { get; set; }

        public string Location { get; set; }

        /// <summary>
        /// The organizer is kept only as a name string, not as a meeting person.
        /// </summary>
        public string OrganizerName { get; set; }

        public RsvpType RsvpStatus { get; set; }

        public AppDateTime AppStartDateTime { get; set; }

        public AppDateTime AppEndDateTime { get; set; }

        public string Subject { get; set; }

        public string RespondUrl { get; set; }
    }
}
