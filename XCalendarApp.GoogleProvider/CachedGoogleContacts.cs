/*
 * Binds the generic contact cache to Google Person records and their cached wrapper.
 */
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.GoogleProvider
{
    public class CachedGoogleContacts : CachedContacts<CachedGoogleContact, Person>
    {
    }
}
