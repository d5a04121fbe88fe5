/*
 * Derives a CalDAV calendar's permissions and change detection from the server's
 * CalendarProperties. Adding items requires IsWritable, and CachedCalDavBaseAppointment uses it to
 * decide whether editing is allowed. No default reminder is offered, and the supported feature set
 * is the shared default.
 */
using System;
using Dav.Client.CalDav;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using XCalendarApp.Common.Extensions;
using CalDav.iCalendar;
using System.Linq;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CachedCalDavBaseCalendar : CachedCalendar<CalendarProperties, CachedCalDavBaseAppointment, Event>, ICalendar
    {
        public override bool IsAddAllowed
        {
            get
            {
                return IsWritable;
            }
        }

        public override int? DefaultReminderMinutesBeforeStart
        {
            get
            {
                return null;
            }
        }

        public override AppointmentSupportedType Supported
        {
            get
            {
                return AppointmentSupportedTypeDefaults.Supported;
            }
        }

        public bool IsWritable
        {
            get
            {
                if (ProviderCalendarItem == null)
                    return false;

                var privileges = ProviderCalendarItem.Priviliges;

                if (privileges == null)
                    return false;

                // Missing properties or a missing privilege list count as read-only; otherwise the
                // list must contain "write" or "all".
                return privileges.Contains("write") || privileges.Contains("all");
            }
        }

        public override bool HasChanged(CalendarProperties lastProviderCalendarItem)
        {
            // With no cached properties the calendar counts as changed. Otherwise only a different
            // name or description counts, and the description matters because appointments use it
            // as the user's email.
            if (ProviderCalendarItem == null)
                return true;

            if (!ProviderCalendarItem.Name.EqualNullAllowed(lastProviderCalendarItem.Name) || !ProviderCalendarItem.Description.EqualNullAllowed(lastProviderCalendarItem.Description))
                return true;

            return false;
        }
    }
}
