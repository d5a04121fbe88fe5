using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using XCalendarApp.FacebookProvider.ProviderTypes;

namespace XCalendarApp.FacebookProvider
{
    /// <summary>
    /// Single fixed calendar that holds the user's events. Adding events is not allowed.
    /// </summary>
    public class CachedFacebookCalendar : CachedCalendar<string, CachedFacebookAppointment, Event>, ICalendar  
    {
        public override bool IsAddAllowed => false;
        public override int? DefaultReminderMinutesBeforeStart => null;
        public override AppointmentSupportedType Supported => AppointmentSupportedType.Subject | AppointmentSupportedType.Location | AppointmentSupportedType.StartEndDateTime |
                AppointmentSupportedType.RespondByUrl | AppointmentSupportedType.Invitees | AppointmentSupportedType.BusyStatus;

        public override bool HasChanged(string lastProviderCalendarItem)
        {
            // Facebook events do not appear to have any ability to detect that a full down sync is needed, so
            // always return false.
            return false;
        }
    }
}
