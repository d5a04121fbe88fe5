/*
 * Wraps a provider calendar and reports what its events may do. Writability comes from the
 * calendar's CanEdit flag and controls adding here as well as editing in
 * CachedMicrosoftAppointment. HasChanged compares the change key and edit permission with an
 * earlier copy of the calendar.
 */
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ProviderBase;
using XCalendarApp.Model.Data;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
    public class CachedMicrosoftCalendar : CachedCalendar<Calendar, CachedMicrosoftAppointment, Event>, ICalendar
    {
        public override bool IsAddAllowed
        {
            get { return IsWritable; }
        }

        /// <summary>
        /// Null means this provider offers no default reminder for new events.
        /// </summary>
        public override int? DefaultReminderMinutesBeforeStart
        {
            get { return null; }
        }
   

        /// <summary>
        /// A fixed set of flags that leaves out Respond, RespondByUrl and RecurrencePattern.
        /// CachedMicrosoftAppointment narrows this set further for each event.
        /// </summary>
        public override AppointmentSupportedType Supported
        {
            get { return AppointmentSupportedType.Edit | AppointmentSupportedType.CategoryColor | AppointmentSupportedType.Delete | AppointmentSupportedType.Subject | AppointmentSupportedType.Description | AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.WholeDay | AppointmentSupportedType.Location | AppointmentSupportedType.Reminder | AppointmentSupportedType.Invitees; }
        }


        /// <summary>
        /// A calendar with no provider item counts as read-only.
        /// </summary>
        public bool IsWritable => ProviderCalendarItem?.CanEdit ?? false;

        /// <summary>
        /// A missing current item always counts as changed. lastProviderCalendarItem is read
        /// without a null check, so it must not be null.
        /// </summary>
        public override bool HasChanged(Calendar lastProviderCalendarItem)
        {
            if (ProviderCalendarItem == null)
            {
                return true;
            }
            // ChangeKey is compared allowing nulls. A change in CanEdit alone also counts, so
            // changes in writability are noticed.
            if (!ProviderCalendarItem.ChangeKey.EqualNullAllowed(lastProviderCalendarItem.ChangeKey)
                || ProviderCalendarItem.CanEdit != lastProviderCalendarItem.CanEdit)
            {
                return true;
            }
            return false;
        }
    }
}
