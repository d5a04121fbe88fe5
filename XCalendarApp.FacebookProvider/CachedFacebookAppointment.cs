/*
 * Turns a cached Facebook Event into the app's appointment fields and expands its event times into
 * occurrences. MapToAppointmentFieldValues builds subject, location, times, RSVP state, organizer
 * and a recurrence marker from the event. ExpandAllOccurrences reads the same ProviderItem's
 * event_times for a requested range. Both convert the event's local times through CreateTZDateTime
 * and fall back to a four-hour length when an end time is missing. Only start and end times are
 * marked editable on the appointment, and its occurrences carry no editable fields.
 */
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.Diagnostics;
using XCalendarApp.Common;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.ProviderBase;
using XCalendarApp.FacebookProvider.ProviderTypes;
using XCalendarApp.Common.DateTimes;

namespace XCalendarApp.FacebookProvider
{
    public class CachedFacebookAppointment : CachedAppointment<Event>
    {
        public override AppointmentSupportedType Enabled => AppointmentSupportedType.StartEndDateTime;

        /// <summary>
        /// Handed to every occurrence built in ExpandAllOccurrences, so none of their fields are
        /// editable.
        /// </summary>
        protected override AppointmentSupportedType OccurrenceEnabled => AppointmentSupportedType.None;

        public override string ReadOnlyReason => Localizer.GetString("ReadOnlyReasonFacebookEvent");

        private TZDateTime CreateTZDateTime(DateTime dtLocal, string timezone)
        {
            DebugCheck.Assert(dtLocal.Kind == DateTimeKind.Local);
            XTimeZone xTimeZone = XCalendarApp.Common.TimeZones.TimeZoneHelper.Instance.GetTimeZone(timezone);
            // The UTC ticks come from converting with the device's local zone; the timezone string
            // only chooses the zone ID stored with them.
            return new TZDateTime(dtLocal.ToUniversalTime().Ticks, xTimeZone.DallaLinId);
        }

        protected override CachedAppointmentFields MapToAppointmentFieldValues(Event value)
        {
            const int DefaultDurationHours = 4;
            var fieldValues = new CachedAppointmentFields();

            fieldValues.Subject = value.name;
            fieldValues.Location = value.location;

            // A named place takes precedence over the free-text location.
            if (value.place != null && value.place.name != null)
                fieldValues.Location = value.place.name;

            fieldValues.StartDateTime = CreateTZDateTime(value.start_time, value.timezone);
            // Without end_time the appointment lasts DefaultDurationHours, so a 19:00 start ends
            // at 23:00.
            fieldValues.EndDateTime = value.end_time.HasValue ? CreateTZDateTime(value.end_time.Value, value.timezone) : fieldValues.StartDateTime.AddHours(DefaultDurationHours);
            fieldValues.IsAllDay = false;

            // All-day only when both start and end sit exactly on their Date, such as midnight to
            // the next midnight; a midnight start with no end_time gets a 04:00 end and stays
            // timed.
            if (fieldValues.StartDateTime == fieldValues.StartDateTime.Date && fieldValues.EndDateTime == fieldValues.EndDateTime.Date)
                fieldValues.IsAllDay = true;

            fieldValues.RsvpStatus = RsvpType.None;
            // RSVPstatus.created, and any status not listed, leaves RsvpStatus at None.
            switch (value.RsvpStatus)
            {
                case RSVPstatus.attending:
                    fieldValues.RsvpStatus = RsvpType.Accept;
                    break;
                case RSVPstatus.declined:
                    fieldValues.RsvpStatus = RsvpType.Decline;
                    break;
                case RSVPstatus.maybe:
                    fieldValues.RsvpStatus = RsvpType.Tentative;
                    break;
                case RSVPstatus.not_replied:
                    fieldValues.RsvpStatus = RsvpType.NotReplied;
                    break;
            }
            fieldValues.IsMeeting = true;

            fieldValues.IsUserOrganizer = false;
            if (value.owner != null)
            {
                Profile owner = value.owner;
                fieldValues.Organizer = new MeetingPerson()
                {
                    DisplayName = owner.name,
                };
            }

            fieldValues.Invitees = new List<MeetingPerson>();

            fieldValues.Url = string.Format("http://www.facebook.com/events/{0}", value.id);

            // A null event_times makes the ?. comparison false, so such an event gets
            // RecurrenceType.None; an event with two times becomes a Series.
            fieldValues.RecurrenceType = value.event_times?.Count > 0 ? RecurrenceType.Series : RecurrenceType.None;
            if (fieldValues.RecurrenceType == RecurrenceType.Series)
            {
                // The localized summary carries the number of event times, and the appointment's
                // EndDateTime is passed along with it.
                RecurrenceInfo recInfo = new RecurrenceInfo(Localizer.GetString("EventScheduledXTimes", value.event_times.Count), fieldValues.EndDateTime);
                fieldValues.RecurrenceInfo = recInfo;
            }

            return fieldValues;
        }

        protected override List<IAppointmentOccurence> ExpandAllOccurrences(UtcDateTime rangeStartDate, UtcDateTime rangeEndDate)
        {
            const int DefaultDurationHours = 4;
            List<IAppointmentOccurence> occurrences = new List<IAppointmentOccurence>();
            // event_times must be non-null here, because a foreach over null throws; each time
            // uses the parent event's timezone.
            foreach (EventTime eventTime in ProviderItem.event_times)
            {
                TZDateTime start = CreateTZDateTime(eventTime.start_time, ProviderItem.timezone);
                TZDateTime end = eventTime.end_time.HasValue ? CreateTZDateTime(eventTime.end_time.Value, ProviderItem.timezone) : start.AddHours(DefaultDurationHours);

                // Only times that DateTimeRange.IsInRange accepts for the requested range become
                // occurrences; the rest are dropped.
                if (DateTimeRange.IsInRange(start, end, rangeStartDate, rangeEndDate))
                    occurrences.Add(new AppointmentOccurence(this, start, end, this.OccurrenceEnabled));
            }
            return occurrences;
        }
    }
}
