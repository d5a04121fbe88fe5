using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.Model.Data
{
    /// <summary>
    /// Fields every calendar item exposes: subject, location, app-time start and end, all-day flag,
    /// reminder offset and RSVP status.
    /// </summary>
    public interface ICalendarItemFields
    {
        string Subject { get; }

        string Location { get; }

        AppDateTime AppStartDateTime { get; }

        AppDateTime AppEndDateTime { get; }

        bool IsAllDay { get; }

        int? ReminderMinutesBeforeStart { get; }

        RsvpType RsvpStatus { get; }
    }
}
