/*
 * Null-tolerant helpers reading the ID and the last-updated time from a Google event.
 */
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.GoogleProvider.ProviderTypes;

namespace XCalendarApp.GoogleProvider
{
    public static class EventExtensions
    {
        public static string GetID(this Event evt)
        {
            if (evt == null) return null;

            return evt.id;
        }

        public static string GetLastUpdated(this Event evt)
        {
            if (evt != null)
            {
                // Returns null when the event has no update time, otherwise the time formatted as
                // an RFC 3339 string.
                if (evt.updated.HasValue)
                    return evt.updated.Value.ToRfc3339String();
            }

            return null;
        }
    }
}
