/*
 * Adapts a cached Google calendar entry to the app's calendar model. It reports which appointment
 * features the app can edit, derives write permission from the calendar's access role, and decides
 * whether a freshly fetched calendar differs from the cached one. IsAddAllowed follows IsWritable,
 * so adding appointments is only offered on calendars whose role allows writing. HasChanged
 * compares the fields the app shows (role, description, summary, time zone, default reminders) and
 * returns at the first difference.
 */
using System;
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using Calendar = XCalendarApp.GoogleProvider.ProviderTypes.Calendar;
using Event = XCalendarApp.GoogleProvider.ProviderTypes.Event;

namespace XCalendarApp.GoogleProvider
{
    public class CachedGoogleCalendar : CachedCalendar<Calendar, CachedGoogleAppointment, Event>, ICalendar
    {
        public override bool IsAddAllowed
        {
            get { return IsWritable; }
        }

        /// <summary>
        /// Computed on each read from the calendar's defaultReminders list, so it follows the
        /// latest cached provider data.
        /// </summary>
        public override int? DefaultReminderMinutesBeforeStart
        { 
            get { return ProviderCalendarItem.defaultReminders.GetPopupReminderInMinutes(); }
        }
        
        /// <summary>
        /// Fixed feature set, not read from the calendar: these flags are the same for every Google
        /// calendar, writable or not.
        /// </summary>
        public override AppointmentSupportedType Supported
        {
            get
            {
                return AppointmentSupportedType.Edit | AppointmentSupportedType.Delete | AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.Description
                       | AppointmentSupportedType.WholeDay
                       | AppointmentSupportedType.Invitees
                       | AppointmentSupportedType.BusyStatus
                       | AppointmentSupportedType.CategoryColor
                       | AppointmentSupportedType.Location
                       | AppointmentSupportedType.Reminder
                       | AppointmentSupportedType.Subject
                       | AppointmentSupportedType.Visibility
                       | AppointmentSupportedType.MeetingUrl
                       | AppointmentSupportedType.RecurrencePattern
                       | AppointmentSupportedType.RespondByUrl;
            }
        }

        public bool IsWritable
        {
            get
            {
                // Without cached data or a role the calendar is treated as read-only.
                if (ProviderCalendarItem == null) return false;
                if (ProviderCalendarItem.accessRole == null) return false;
                // The comparison ignores case, so "Owner" and "owner" both grant write access.
                var p = ProviderCalendarItem.accessRole.ToLower();
                return p == "writer" || p == "owner";
            }
        }

        /// <summary>
        /// returns true if changed 
        /// </summary>
        public override bool HasChanged(Calendar lastProviderCalendarItem)
        {
            // With nothing cached yet, the calendar always counts as changed.
            if (ProviderCalendarItem == null) return true;

            if (!ProviderCalendarItem.accessRole.EqualNullAllowed(lastProviderCalendarItem.accessRole)) { return true; }
            if (!ProviderCalendarItem.description.EqualNullAllowed(lastProviderCalendarItem.description)) { return true; }
            if (!ProviderCalendarItem.summary.EqualNullAllowed(lastProviderCalendarItem.summary)) { return true; }
            if (!ProviderCalendarItem.timeZone.EqualNullAllowed(lastProviderCalendarItem.timeZone)) { return true; }

            // Both reminder lists missing means nothing further differs, since the scalar fields
            // were already equal.
            if (ProviderCalendarItem.defaultReminders == null && lastProviderCalendarItem.defaultReminders == null) { return false; }
            if (ProviderCalendarItem.defaultReminders != null && lastProviderCalendarItem.defaultReminders == null) { return true; }
            if (ProviderCalendarItem.defaultReminders == null && lastProviderCalendarItem.defaultReminders != null) { return true; }

            // From here both lists exist, so indexing is valid once the counts match.
            if (ProviderCalendarItem.defaultReminders.Count != lastProviderCalendarItem.defaultReminders.Count) { return true; }

            // The comparison is positional, so the same reminders in a different order count as a
            // change. For example, [popup 10, email 30] against [email 30, popup 10] returns true
            // at index 0.
            for (int i = 0; i < ProviderCalendarItem.defaultReminders.Count; i++)
            {
                if (ProviderCalendarItem.defaultReminders[i].method != lastProviderCalendarItem.defaultReminders[i].method) { return true; }
                if (ProviderCalendarItem.defaultReminders[i].minutes != lastProviderCalendarItem.defaultReminders[i].minutes) { return true; }
            }

            return false;
        }
    }
}
