/*
 * Exposes a Facebook Friend as a cached contact by reading the name, the birthday parts and a
 * profile URL from the provider item. CachedFacebookContacts is the matching collection type and
 * has no members of its own.
 */
using XCalendarApp.ProviderBase;
using XCalendarApp.FacebookProvider.ProviderTypes;
using System;

namespace XCalendarApp.FacebookProvider
{
    public class CachedFacebookContact : CachedContact<Friend>
    {
        /// <summary>
        /// Splits birthday_date on '/' into month, day and year; a two-part value gives a null
        /// year. int.Parse throws on a part that is not a number.
        /// </summary>
        private int? GetBirthDayPart(int index)
        {
            string[] birthDateParts = this.ProviderItem.birthday_date.Split('/');
            if (index >= birthDateParts.Length)
                return null;
            return int.Parse(birthDateParts[index], System.Globalization.CultureInfo.InvariantCulture);
        }

        public override string DisplayName => this.ProviderItem.name;
        public override bool HasBirthDate => this.ProviderItem.birthday_date != null;
        /// <summary>
        /// Month and day assume HasBirthDate is true: a null birthday_date fails in Split, and a
        /// one-part value makes BirthDateDay's .Value throw.
        /// </summary>
        public override int BirthDateMonth => this.GetBirthDayPart(0).Value;
        public override int BirthDateDay => this.GetBirthDayPart(1).Value;
        public override int? BirthDateYear => this.GetBirthDayPart(2);
        public override string EmailAddress => null;
        public override string PersonalWebsiteUrl => "http://www.facebook.com/" + this.ProviderItem.uid.ToString();
        public override string OpenInBrowserUrl => null;
        public override byte[] ThumbnailPhoto => null;
    }

    public class CachedFacebookContacts : CachedContacts<CachedFacebookContact, Friend>
    {

    }
}
