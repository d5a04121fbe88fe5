using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.ProviderBase;
using XCalendarApp.SQLite.DBObjs;

namespace XCalendarApp.ExchangeProvider
{
	/// <summary>
	/// Contact collection with no Exchange-specific behaviour.
	/// </summary>
	public class CachedExchangeContacts : CachedContacts<CachedExchangeContact, ContactItemType>
	{
	}
}
