/*
 * Calendar type for Yahoo accounts that removes Pin from the appointment support inherited from
 * the no-invitees calendar.
 */
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.Model.Data;

namespace XCalendarApp.CalDavProvider.Yahoo;
public class YahooCalendar : CachedCalDavBaseCalendarNoInvitees
{
    public override AppointmentSupportedType Supported => base.Supported.Unset(AppointmentSupportedType.Pin);
}
