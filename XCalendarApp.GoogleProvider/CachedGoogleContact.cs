/*
 * Exposes a Google person record through the app's contact model, reading the name, e-mail and
 * birthday through Person extension helpers. It reports no website or photo. Missing birthday
 * parts are mapped to 0 or null instead of being passed on as raw values.
 */
using BraneLin.Apps.Common.Extensions;
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.GoogleProvider
{
    public class CachedGoogleContact : CachedContact<Person>
    {
        public override string DisplayName
        {
          get { return ProviderItem.GetDisplayName(); }
        }

        public override bool HasBirthDate
        {
            get { return ProviderItem.HasBirthDay(); }
        }

        public override int BirthDateMonth
        {
            // 0 stands for "no birthday" when GetBirthDay yields null; day works the same way.
            get { return ProviderItem.GetBirthDay()?.month ?? 0; }
        }

        public override int BirthDateDay
        {
            get { return ProviderItem.GetBirthDay()?.day ?? 0; }
        }

        public override int? BirthDateYear
        {
            get
            {
                var p = ProviderItem.GetBirthDay()?.year;
                if (p == null)
                    return null;
                // A stored year of 0 is treated as unknown, so a birthday without a year yields
                // null rather than year 0.
                if (p == 0)
                    return null;

                return p; 
            }
        }

        public override string EmailAddress
        {
            get { return ProviderItem.GetEMail(); }
        }

        public override string PersonalWebsiteUrl
        {
            get { return null; }
        }

        public override string OpenInBrowserUrl
        {
            // A null ProviderItem leaves the ID part of the link empty instead of throwing.
            get { return $"https://contacts.google.com/contact/{ProviderItem?.GetID()}"; }
        }

        public override byte[] ThumbnailPhoto
        {
            get { return null; }
        }
    }
}
