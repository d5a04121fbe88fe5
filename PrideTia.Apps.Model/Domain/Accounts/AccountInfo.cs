/*
 * Settable implementation of IAccountInfo, filled in by ToAccountInfo from a stored account.
 */
namespace PrideTia.Apps.Model.Domain.Accounts;

public class AccountInfo : IAccountInfo
{
  public AccountType AccountType { get; set; }

  public string Title { get; set; }

  public string Description { get; set; }
}
