/*
 * Deserializes iCalendar text into a CalendarCollection by passing the string through a
 * StringReader to the library Serializer, disposing the reader afterwards.
 */
using CalDav.iCalendar;
using System.IO;

namespace XCalendarApp.ICal
{
    public class iCalendarParser
    {
        public CalendarCollection Parse(string data)
        {
            var parsedObject = default(CalendarCollection);
            
            using (var stringReader = new StringReader(data))
            {
                var serializer = new Serializer();
                parsedObject = serializer.Deserialize<CalendarCollection>(stringReader);
            }

            return parsedObject;
        }
    }
}
