namespace PrideTia.Apps.Model.Domain.Accounts;

/// <summary>
/// The options a connect dialog hands to the account it creates or reconnects.
/// </summary>
public interface IAccountOptions
{
  /// <summary>
  /// Set when an existing account is connected again, so that its data is written anew.
  /// </summary>
  bool ForceUpdate { get; set; }
}
