/*
 * Exposes a provider contact's name, birthday and first email address to the shared contact code.
 * A missing birthday gives 0 for month and day and null for year, and the URLs and photo are
 * always null.
 */
using System;
using System.Linq;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ProviderBase;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
	public class CachedMicrosoftContact : CachedContact<Contact>
	{
		public override string DisplayName
		{
			get { return ProviderItem.DisplayName; }
		}

		public override bool HasBirthDate
		{
			get { return ProviderItem.Birthday != null; }
		}

		public override int BirthDateMonth
		{
			get
			{
                // 0 is returned as the month when there is no birthday. HasBirthDate tells this
                // case apart.
                if (ProviderItem.Birthday == null)
                {
                    return 0;
                }
				return ProviderItem.Birthday.Value.Month;
			}
		}

		public override int BirthDateDay
		{
			get
			{
                // 0 is returned as the day when there is no birthday, in the same way as
                // BirthDateMonth.
                if (ProviderItem.Birthday == null)
                {
                    return 0;
                }
				return ProviderItem.Birthday.Value.Day;
			}
		}

		public override int? BirthDateYear
		{
			get
			{
				if (ProviderItem.Birthday == null)
				{
					return null;
				}

				DateTime dt = ProviderItem.Birthday.Value;
				//unspecified is shown as 1604
				if (dt.Year <= 1904) //is shown as something that looks like 1604. Outlook does this.
				{
					return null;
				}
				return dt.Year;
			}
		}

		public override string EmailAddress
		{
			get
			{
				// Only the first address is used. A null or empty list gives null.
				if (ProviderItem.EmailAddresses != null)
				{
					EmailAddress first = ProviderItem.EmailAddresses.FirstOrDefault();
					if (first == null)
					{
						return null;
					}
					return first.Address;
				}
				return null;
			}
		}

		/// <summary>
		/// The URL and photo properties below always return null.
		/// </summary>
		public override string PersonalWebsiteUrl
		{
			get { return null; }
		}

		public override string OpenInBrowserUrl
		{
			get { return null; }
		}

		public override byte[] ThumbnailPhoto
		{
			get { return null; }
		}
	}
}
