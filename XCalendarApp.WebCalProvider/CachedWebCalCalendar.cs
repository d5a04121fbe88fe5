/*
 * Cached form of the single feed calendar: adding appointments is refused, no default reminder is
 * offered, and a change is detected only through the feed's calendar name.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.WebCalProvider
{
    public class CachedWebCalCalendar : CachedCalendar<Calendar, CachedWebCalAppointment, Event>, ICalendar
    {
        public override bool IsAddAllowed => false;

        public override int? DefaultReminderMinutesBeforeStart => null;

        // Read-only: the feed's fields are shown (its appointments enable none of them); no Edit or Delete.
        public override AppointmentSupportedType Supported => AppointmentSupportedType.Subject | AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.WholeDay |
                AppointmentSupportedType.Location | AppointmentSupportedType.Description | AppointmentSupportedType.Reminder | AppointmentSupportedType.RecurrencePattern;

        /// <summary>
        /// Compares the X-WR-CALNAME values only, so different events under the same name still
        /// return false, and two missing names count as equal.
        /// </summary>
        public override bool HasChanged(Calendar lastProviderCalendarItem) 
        {
            return lastProviderCalendarItem.GetCalName() != ProviderCalendarItem.GetCalName();
        }
    }
}
