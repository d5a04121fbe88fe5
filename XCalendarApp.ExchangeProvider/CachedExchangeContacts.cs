/*
 * Binds the Exchange contact type and ContactItemType to the generic cached contacts collection
 * and adds no members.
 */
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.ExchangeProvider
{
	public class CachedExchangeContacts : CachedContacts<CachedExchangeContact, ContactItemType>
	{
	}
}
