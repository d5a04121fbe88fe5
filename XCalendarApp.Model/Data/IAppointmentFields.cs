/*
 * Data an appointment carries beyond the shared item fields: time-zoned start and end,
 * description, meeting details with organizer and invitees, a URL, and the recurrence type, series
 * ID and info. ICalendarAccount's add and update calls take it as their input.
 */
using System.Collections.Generic;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Recurrences;

namespace XCalendarApp.Model.Data
{
    public interface IAppointmentFields : ICalendarItemFields
    {
        TZDateTime StartDateTime { get; }

        TZDateTime EndDateTime { get; }

        string Description { get; }

        bool IsMeeting { get; }

        string MeetingUrl { get; }

        bool IsUserOrganizer { get; }

        MeetingPerson Organizer { get; }

        List<MeetingPerson> Invitees { get; }

        string Url { get; }

        RecurrenceType RecurrenceType { get; }

        UniqueModelID RecurrenceSeriesId { get; }

        RecurrenceInfo RecurrenceInfo { get; }

        int? AppointmentCategoryID { get; }
    }
}
