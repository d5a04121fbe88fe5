/*
 * A contact cache whose behaviour all comes from the CachedContacts base.
 */
using XCalendarApp.ProviderBase;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class CachedMicrosoftContacts : CachedContacts<CachedMicrosoftContact, ProviderTypes.Contact>
    {
    }
}
