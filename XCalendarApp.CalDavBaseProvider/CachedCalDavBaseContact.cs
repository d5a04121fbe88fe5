/*
 * Exposes a CardDAV vCard as a cached contact, with its name, first email and birthday, and with
 * no website, browser link or photo. The birth month, day and year read BirthDay.Value, so callers
 * must check HasBirthDate first.
 */
using XCalendarApp.ProviderBase;
using CardDav.vCard;
using System.Linq;

namespace XCalendarApp.CalDavBaseProvider
{
    public class CachedCalDavBaseContact : CachedContact<VCard>
    {
        public override string DisplayName
        {
            get
            {
                return ProviderItem.Name;
            }
        }

        public override bool HasBirthDate
        {
            get
            {
                return ProviderItem.BirthDay.HasValue;
            }
        }

        public override int BirthDateMonth
        {
            get
            {
                return ProviderItem.BirthDay.Value.Month;
            }
        }

        public override int BirthDateDay
        {
            get
            {
                return ProviderItem.BirthDay.Value.Day;
            }
        }

        public override int? BirthDateYear
        {
            get
            {
                var result = ProviderItem.BirthDay.Value.Year;

                // Years before 1900 are reported as no year: 1604 gives null, while the month and
                // day still come through.
                if (result < 1900)
                    return null;

                return result;
            }
        }

        public override string EmailAddress
        {
            get
            {
                // Returns the first listed email, or null if the vCard has none.
                return ProviderItem.EMails.FirstOrDefault();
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
            get
            {
                return null;
            }
        }

        public override byte[] ThumbnailPhoto
        {
            get
            {
                return null;
            }
        }
    }
}
