using BraneLin.Apps.Common.OAuth;

namespace PrideTia.Apps.Model.Domain.Accounts;

/// <summary>
/// Every member returns a Task, so all results, including the list of available types, must be
/// awaited.
/// </summary>
public interface IAccountFactory
{
  /// <summary>
  /// Get all the account types that have authorization options available
  /// </summary>
  Task<List<AccountType>> GetAvailableAccountTypes();

  /// <summary>
  /// Returns Authorization mode for the accountType
  /// </summary>
  Task<AccountAuthorizationMode> GetAuthorizationMode(AccountType accountType);

  /// <summary>
  /// Use the OAuth2 manager to get access token for the given accountType
  /// </summary>
  Task<IOAuth2Signin> GetOAuth2Signin(AccountType accountType);
}
