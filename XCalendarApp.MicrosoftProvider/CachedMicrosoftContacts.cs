namespace XCalendarApp.MicrosoftProvider
{
	/// <summary>
	/// Cached contacts from Exchange using web services
	/// </summary>
	public class CachedMicrosoftContacts : XCalendarApp.ProviderBase.CachedContacts<CachedMicrosoftContact, ProviderTypes.Contact>
	{
		public CachedMicrosoftContacts()
			: base()
		{
		}


	}
}
