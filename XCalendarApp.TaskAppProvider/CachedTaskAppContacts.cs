/*
 * Contacts collection that only fixes the provider base's generic parameters.
 */
using XCalendarApp.ProviderBase;

namespace XCalendarApp.TaskAppProvider;

public class CachedTaskAppContacts : CachedContacts<CachedTaskAppContact, string>
{
}
