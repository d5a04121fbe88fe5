/*
 * Read-only view of an account's type, title and description, as carried by SyncResultError.
 */
namespace PrideTia.Apps.Model.Domain.Accounts;

public interface IAccountInfo
{
  AccountType AccountType { get; }

  string Title { get; }

  string Description { get; }
}
