/*
 * Builds localized display text for an AccountType by adding a prefix to the enum member's name
 * and looking that key up in the localizer.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;

namespace PrideTia.Apps.Model.Domain.Accounts;

public static class AccountTypeFormatter
{
  public static string AccountTypeTitle(this AccountType accountType)
  {
    // For example, AccountType.Google looks up ProviderTitleGoogle.
    return XDependencyService.Get<ILocalizer>().GetString("ProviderTitle" + accountType.ToString());
  }

  public static string AccountTypeDescription(AccountType accountType)
  {
    return XDependencyService.Get<ILocalizer>().GetString("ProviderDescription" + accountType.ToString());
  }
}
