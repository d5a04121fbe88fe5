/*
 * Placeholder contact type for an account that receives no contacts: reading any property except
 * OpenInBrowserUrl throws a not-implemented exception built from the property's name, and
 * OpenInBrowserUrl returns null.
 */
using BraneLin.Apps.Common.ExceptionHandling;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.WebCalProvider
{
    public class CachedWebCalContact : CachedContact<string>
    {
        /// <summary>
        /// Because of these throwing getters nothing may read contact details from this type; the
        /// account turns off birthdays from contacts and receives no contacts.
        /// </summary>
        public override string DisplayName => throw ExceptionCreator.CreateNotImplementedException(nameof(DisplayName));

        public override bool HasBirthDate => throw ExceptionCreator.CreateNotImplementedException(nameof(HasBirthDate));

        public override int BirthDateMonth => throw ExceptionCreator.CreateNotImplementedException(nameof(BirthDateMonth));

        public override int BirthDateDay => throw ExceptionCreator.CreateNotImplementedException(nameof(BirthDateDay));

        public override int? BirthDateYear => throw ExceptionCreator.CreateNotImplementedException(nameof(BirthDateYear));

        public override string EmailAddress => throw ExceptionCreator.CreateNotImplementedException(nameof(EmailAddress));

        public override string PersonalWebsiteUrl => throw ExceptionCreator.CreateNotImplementedException(nameof(PersonalWebsiteUrl));

        public override string OpenInBrowserUrl => null;

        public override byte[] ThumbnailPhoto => throw ExceptionCreator.CreateNotImplementedException(nameof(ThumbnailPhoto));
    }
}
