/*
 * Contact type for Exchange items whose members all return fixed values, whatever the
 * ContactItemType holds. Display name and email are empty, there is no birth date (month and day
 * 1, no year), and there is no website, browser link or thumbnail.
 */
using XCalendarApp.ExchangeProvider.EWS;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.ExchangeProvider
{
	public class CachedExchangeContact : CachedContact<ContactItemType>
	{
		// Interface stuff:

		public override string DisplayName
		{
			get { return ""; }
		}

		public override bool HasBirthDate
		{
			get { return false; }
		}

		public override int BirthDateMonth
		{
			get { return 1; }
		}


		public override int BirthDateDay
		{
			get { return 1; }
		}


		public override int? BirthDateYear
		{
			get { return null; }
		}


		public override string EmailAddress
		{
			get { return ""; }
		}


		public override string PersonalWebsiteUrl
		{
			get
			{
				return null;
			}
		}


		public override string OpenInBrowserUrl
		{
			get
			{
				return null;
			}
		}


		public override byte[] ThumbnailPhoto
		{
			get { return null; }
		}
	}
}
