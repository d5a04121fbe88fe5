/*
 * Raised when account authorization fails, and carries an AccountAuthorizationErrorCode so callers
 * can branch on the cause instead of parsing the message.
 */
namespace PrideTia.Apps.Model.Exceptions;

public class AccountAuthorizationException : Exception
{
  public AccountAuthorizationErrorCode ErrorCode { get; set; }

  public AccountAuthorizationException(AccountAuthorizationErrorCode errorCode, string message) : base(message)
  {
    ErrorCode = errorCode;
  }

  /// <summary>
  /// Keeps the underlying exception as InnerException alongside the code.
  /// </summary>
  public AccountAuthorizationException(AccountAuthorizationErrorCode errorCode, string message, Exception innerException) : base(message, innerException)
  {
    ErrorCode = errorCode;
  }
}
