using System.Collections.Generic;

namespace CalDav.iCalendar
{
    /// <summary>
    /// The VCALENDAR objects of one iCalendar text, in the order they appear.
    /// </summary>
    public class CalendarCollection : List<Calendar>
    {
    }
}
