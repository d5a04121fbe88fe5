namespace PrideTia.Apps.Model.Exceptions;

public enum AccountAuthorizationErrorCode
{
  /// <summary>
  /// Unknown is 0, the default for an unset ErrorCode property.
  /// </summary>
  Unknown,
  AccountDisabled,
  PasswordChangeRequired,
  PasswordExpired,
  TokenInvalid,
  DigestNotSupported,
  iOS17ExtraPermissionRequired,
  ScopeMissing,
  /// <summary>
  /// The server turned down the user name and password.
  /// </summary>
  InvalidUsernameOrPassword,
  /// <summary>
  /// Calendar discovery found no server at the given address.
  /// </summary>
  CalDavCalendarDiscoveryDidNotFindServer
}
