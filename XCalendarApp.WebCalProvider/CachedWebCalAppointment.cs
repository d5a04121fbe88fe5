/*
 * Turns one parsed iCalendar event from a webcal feed into the app's cached appointment fields and
 * marks the result read-only. MapToAppointmentFieldValues copies subject, location and
 * description, and converts start and end into the owning calendar's time zone. It derives the
 * all-day flag from those converted values and, when the event has recurrence rules, asks
 * GetRecurrenceInfo for a pattern anchored at the converted start. Meeting, organizer, link and
 * reply fields get fixed defaults.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.ProviderBase;
using XCalendarApp.ICal;

namespace XCalendarApp.WebCalProvider
{
    public class CachedWebCalAppointment : CachedAppointment<Event>
    {
        /// <summary>
        /// None here, and for occurrences below, means no field of a feed appointment can be
        /// edited; ReadOnlyReason supplies the text shown instead.
        /// </summary>
        public override AppointmentSupportedType Enabled => AppointmentSupportedType.None;

        protected override AppointmentSupportedType OccurrenceEnabled => AppointmentSupportedType.None;

        public override string ReadOnlyReason => Localizer.GetString("ReadOnlyReasonReadOnlyCalendar");

        protected override CachedAppointmentFields MapToAppointmentFieldValues(Event value)
        {
            CachedAppointmentFields appointmentFieldValues = new CachedAppointmentFields();
            appointmentFieldValues.Subject = value.Summary;
            appointmentFieldValues.Location = value.Location;
            appointmentFieldValues.Description = value.Description;
            appointmentFieldValues.StartDateTime = value.Start.CalendarDateTimeToTZ(Calendar.TimeZoneId);
            appointmentFieldValues.EndDateTime = value.End.CalendarDateTimeToTZ(Calendar.TimeZoneId);
            // All-day only when both converted times carry TimeZoneId 0; a start with id 0 and an
            // end with another id stays timed.
            appointmentFieldValues.IsAllDay = appointmentFieldValues.StartDateTime.TimeZoneId == 0 && appointmentFieldValues.EndDateTime.TimeZoneId == 0;
            
            // recurrences
            appointmentFieldValues.RecurrenceType = value.Recurrences != null && value.Recurrences.Count > 0 ? RecurrenceType.Series : RecurrenceType.None;
            if (appointmentFieldValues.RecurrenceType == RecurrenceType.Series)
                appointmentFieldValues.RecurrenceInfo = GetRecurrenceInfo(value, appointmentFieldValues.StartDateTime);

            appointmentFieldValues.IsMeeting = false;
            appointmentFieldValues.MeetingUrl = null;
            appointmentFieldValues.IsUserOrganizer = false;
            appointmentFieldValues.Url = null;
            appointmentFieldValues.RsvpStatus = RsvpType.None;
            
            return appointmentFieldValues;
        }

        private RecurrenceInfo GetRecurrenceInfo(Event evt, TZDateTime startDateTime)
        {
            return new RecurrenceInfo(new InternetCalendarRecurrenceHelper(evt, startDateTime).GetRecurrencePattern(startDateTime));
        }
    }
}
