/*
 * Contact list type for webcal accounts; it adds nothing to its base.
 */
using XCalendarApp.ProviderBase;

namespace XCalendarApp.WebCalProvider
{
    public class CachedWebCalContacts: CachedContacts<CachedWebCalContact, string>
    {
    }
}
