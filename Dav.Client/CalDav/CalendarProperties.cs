/*
 * Holds a calendar collection's href, display name, description, time zone id and privilege names.
 */
using System.Collections.Generic;
using CardDav.vCard;

namespace Dav.Client.CalDav
{
    public class CalendarProperties
    {
        public string HRef { get; set; }
        public string Name { get; set; }
        public string Description { get; set; }

        public string TimeZoneId { get; set; }
        public List<string> Priviliges { get; set; }
    }
}
