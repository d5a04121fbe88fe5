/*
 * Null-safe accessors for an Event's ID and for its updated_time as a string, both returning null
 * for a null event; FacebookAccount uses them for provider IDs and last-updated values.
 */
using XCalendarApp.FacebookProvider.ProviderTypes;

namespace XCalendarApp.FacebookProvider
{
    public static class EventExtensions
    {

        public static string GetID(this Event evt)
        {

            if (evt == null)
            {
                return null;
            }
            return evt.id;
        }

        public static string GetLastUpdated(this Event evt)
        {
            if (evt != null)
            {
                return evt.updated_time.ToString();
            }
            return null;
        }
    }
}
