/*
 * Binds the generic cached contact list to CalDAV contacts backed by vCards.
 */
using XCalendarApp.ProviderBase;
using CardDav.vCard;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CachedCalDavBaseContacts : CachedContacts<CachedCalDavBaseContact, VCard>
    {
    }
}
