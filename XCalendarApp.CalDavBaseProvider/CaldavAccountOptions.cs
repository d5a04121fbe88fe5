/*
 * Per-account CalDAV settings: the kind of server URL and whether time zones are written.
 */
using XCalendarApp.Model.Data;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CaldavAccountOptions : IAccountOptions
    {
        public ServerUrlType ServerUrlType { get; set; }
        public bool WriteTimeZones { get; set; }
    }
}
