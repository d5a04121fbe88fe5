/*
 * GetID gives the event's UID, or null for a null event; GetLastUpdated returns null for every
 * event.
 */
using CalDav.iCalendar;


namespace XCalendarApp.WebCalProvider
{
    public static class EventExtensions
    {
        public static string GetID(this Event evt)
        {
            return evt?.UID ?? null;
        }

        public static string GetLastUpdated(this Event evt)
        {
            return null;
        }

    }
}
