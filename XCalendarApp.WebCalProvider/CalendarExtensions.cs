/*
 * Reads the feed's X-WR-CALNAME property; the first match wins, and null is returned when there is
 * none.
 */
using CalDav.iCalendar;
using System.Linq;

namespace XCalendarApp.WebCalProvider
{
    public static class CalendarExtensions
    {
        public static string GetCalName(this Calendar calendar)
        {
            return calendar.Properties.FirstOrDefault(prop => prop.Name == "X-WR-CALNAME")?.Value;
        }
    }
}
