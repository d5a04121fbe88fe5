/*
 * Maps a stored account to the display-oriented IAccountInfo.
 */
using PrideTia.Apps.Model.Domain.Accounts;

namespace PrideTia.Apps.Model.Extensions;

public static class AccountExtensions
{
  public static IAccountInfo ToAccountInfo(this IBaseAccount account)
  {
    // The account description becomes the title, and the provider email becomes the description.
    return new AccountInfo()
    {
      AccountType = account.AccountType,
      Title = account.AccountDescription,
      Description = account.ProviderAccountEMail
    };
  }
}
