/*
 * Looks up a localized title and a localized description for an account type. It builds each key
 * by appending the enum value's name to a fixed prefix, ProviderTitle or ProviderDescription.
 */
using System.Text;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Model.Settings
{
    public static class AccountTypeFormatter
    {
        public static string AccountTypeTitle(AccountType accountType)
        {
            return Localizer.GetString("ProviderTitle" + accountType.ToString());
        }

        public static string AccountTypeDescription(AccountType accountType)
        {
            return Localizer.GetString("ProviderDescription" + accountType.ToString());
        }
    }
}
