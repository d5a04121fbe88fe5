/*
 * Exposes a provider contact as a cached contact, mapping its display name, birthday and first
 * email address onto the base class members. Month, day and year all read the birthday through
 * GetUtcBirthDate, so a local-kind value near midnight can move to another day once converted.
 * Website, browser link and photo always return null.
 */
using BraneLin.Apps.Common.Extensions;
using System;
using System.Globalization;
using System.Linq;
using XCalendarApp.Model.Data;
using XCalendarApp.ProviderBase;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider
{
    public class CachedMicrosoftContact : CachedContact<ProviderTypes.Contact>
    {
        public override string DisplayName => ProviderItem.DisplayName;
        public override bool HasBirthDate => ProviderItem.Birthday != null;

        /// <summary>
        /// A local birthday is converted to UTC; UTC and unspecified values stay as they are.
        /// </summary>
        DateTime GetUtcBirthDate()
        {
            // Calling .Value requires a non-null Birthday, which is why every caller checks for
            // null first.
            return ProviderItem.Birthday.Value.Kind == DateTimeKind.Local ? ProviderItem.Birthday.Value.ToUniversalTime() : ProviderItem.Birthday.Value;
        }

        public override int BirthDateMonth {
            get {
                // Zero marks a missing birthday, since real months start at 1.
                if (ProviderItem.Birthday == null) return 0;

                return GetUtcBirthDate().Month;
            }
        }

        public override int BirthDateDay
        {
            get
            {
                // As with the month, zero marks a missing birthday.
                if (ProviderItem.Birthday == null) return 0;

                return GetUtcBirthDate().Day;
            }
        }

        public override int? BirthDateYear
        {
            get
            {
                if (ProviderItem.Birthday == null) return null;
                // Example: a UTC birthday of 1900-03-15 gives month 3, day 15 and, because 1900 ≤
                // 1904, a null year.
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
                // A null list gives null here before FirstOrDefault is reached.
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
