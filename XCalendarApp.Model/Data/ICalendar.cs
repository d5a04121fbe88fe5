/*
 * A calendar within an account: its IDs, name and time zone, what appointments in it support, and
 * the display, category and widget-hiding settings the user can change.
 */
using System;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Model.Data
{
    public interface ICalendar
    {
        Guid CalendarID { get; }

        string ProviderCalendarID { get; }

        string Name { get; }

        string TimeZoneId { get; }

        XTimeZone TimeZone { get; }

        bool Display { get; set; }

        int CategoryID { get; set; }

        bool IsAddAllowed { get; }

        int? DefaultReminderMinutesBeforeStart { get; }

        AppointmentSupportedType Supported { get; }

        bool HideOnWidget { get; set; }
    }
}
