/*
 * A CalDAV calendar that supports everything the base calendar does except invitees, so its
 * appointments do not enable invitee editing.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CachedCalDavBaseCalendarNoInvitees : CachedCalDavBaseCalendar
    {
        public override AppointmentSupportedType Supported
        {
            get
            {
                return base.Supported.Unset(AppointmentSupportedType.Invitees);
            }
        }
    }
}
