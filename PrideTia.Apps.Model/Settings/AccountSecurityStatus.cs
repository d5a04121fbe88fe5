namespace PrideTia.Apps.Model.Settings;

/// <summary>
/// Security states of an account; stored with AccountSecurityInfo, so keep the order.
/// </summary>
public enum AccountSecurityStatus
{
  /// <summary>
  /// The status of the account is not valid
  /// </summary>
  Invalid,

  /// <summary>
  /// Account is OK. It does not need an user action
  /// </summary>
  OK,

  /// <summary>
  /// We cannot determine about on the account, will try again later.
  /// For example connection issues or similar problem.
  /// </summary>
  UnableToDetermine
}
