using BraneLin.Apps.Common.Extensions;
using System;
using System.Globalization;
using System.Linq;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class CachedMicrosoftContact : CachedContact<ProviderTypes.Contact>
    {
        public override string DisplayName => ProviderItem.DisplayName;
        public override bool HasBirthDate => string.IsNullOrEmpty(ProviderItem.Birthday) == false;

        /// <summary>
        /// Parses the birthday text and converts it to UTC, using the current culture since the
        /// format provider is null.
        /// </summary>
        DateTime GetUtcBirthDate()
        {
            return DateTime.Parse(
                ProviderItem.Birthday,
                null,
                DateTimeStyles.AdjustToUniversal);
        }

        public override int BirthDateMonth {
            get {
                if (ProviderItem.Birthday == null) return 0;

                return GetUtcBirthDate().Month;
            }
        }

        public override int BirthDateDay
        {
            get
            {
                if (ProviderItem.Birthday == null) return 0;

                return GetUtcBirthDate().Day;
            }
        }

        public override int? BirthDateYear
        {
            get
            {
                if (ProviderItem.Birthday == null) return null;
                int compYear = GetUtcBirthDate().Year;

                // Years up to 1904 are treated as placeholders for an unknown year and give null.
                if (compYear <= 1904)
                {
                    return null;
                }
                else
                {
                    return compYear;
                }
            }
        }

        /// <summary>
        /// Only the first email address is used; an empty list gives null.
        /// </summary>
        public override string EmailAddress
        {
            get
            {
                if (ProviderItem.EmailAddresses != null)
                {
                    var addr = ProviderItem.EmailAddresses.FirstOrDefault();
                    if (addr == null) return null;
                    return addr.Address;
                }
                else
                {
                    return null;
                }
            }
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
            get { return null; }
        }


        public override byte[] ThumbnailPhoto
        {
            get { return null; }
        }
    }
}
