using System.Collections.Generic;
using System.Linq;

namespace CalDav.iCalendar
{
    /// <summary>
    /// The values of a date list property such as EXDATE or RDATE, possibly spread over several
    /// lines in the data.
    /// </summary>
    public class CalendarDateTimes
    {
        public List<CalendarDateTime> TZDateTimes { get; set; } = new List<CalendarDateTime>();

        public void Add(CalendarDateTime calendarDateTime)
        {
            TZDateTimes.Add(calendarDateTime);
        }

        /// <summary>
        /// Writes the values as content lines of the named property, one line per kind of value
        /// (dates, then each TZID in order of first use), e.g. "EXDATE;VALUE=DATE:20170122,20170123",
        /// "EXDATE;TZID=Europe/Berlin:20170122T100000" or "EXDATE:20170122T100000Z". Returns no
        /// line when the list is empty.
        /// </summary>
        public List<string> SerializeToString(string propertyName)
        {
            var lines = new List<string>();

            foreach (var group in TZDateTimes.GroupBy(d => (d.IsDate, d.TimeZone)))
            {
                string parameters;
                string format;
                if (group.Key.IsDate)
                {
                    parameters = ";VALUE=DATE";
                    format = "yyyyMMdd";
                }
                else if (group.Key.TimeZone == "UTC")
                {
                    parameters = "";
                    format = "yyyyMMdd'T'HHmmss'Z'";
                }
                else if (group.Key.TimeZone == null)
                {
                    // Floating time: no zone and no Z.
                    parameters = "";
                    format = "yyyyMMdd'T'HHmmss";
                }
                else
                {
                    parameters = ";TZID=" + group.Key.TimeZone;
                    format = "yyyyMMdd'T'HHmmss";
                }

                var values = group.Select(d => d.DateTime.ToString(format, System.Globalization.CultureInfo.InvariantCulture));
                lines.Add(propertyName + parameters + ":" + string.Join(",", values));
            }

            return lines;
        }

        internal CalendarDateTimes Clone()
        {
            return new CalendarDateTimes { TZDateTimes = TZDateTimes.Select(d => d.Clone()).ToList() };
        }
    }
}
