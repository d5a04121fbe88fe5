using System.Collections.Generic;

namespace CalDav.iCalendar
{
    /// <summary>
    /// One VCALENDAR object: its own properties, its time zones and its events.
    /// </summary>
    public class Calendar
    {
        public List<CalendarProperty> Properties { get; set; } = new List<CalendarProperty>();
        public List<TimeZone> TimeZones { get; set; } = new List<TimeZone>();
        public List<Event> Events { get; set; } = new List<Event>();
    }
}
