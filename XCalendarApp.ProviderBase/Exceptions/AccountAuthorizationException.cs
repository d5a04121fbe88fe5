/*
 * Defines an exception that carries an authorization failure code next to its message, so callers
 * can branch on the reason without parsing text.
 */
using System;

namespace XCalendarApp.ProviderBase.Exceptions
{
    public enum AccountAuthorizationErrorCode
    {
        /// <summary>
        /// Zero is the enum's default value, so an unset code reads as Unknown.
        /// </summary>
        Unknown = 0,
        AccountDisabled,
        PasswordChangeRequired,
        PasswordExpired,
        TokenInvalid,
        DigestNotSupported
    }

    public class AccountAuthorizationException : Exception
    {
        public AccountAuthorizationErrorCode ErrorCode { get; set; }

        public AccountAuthorizationException(AccountAuthorizationErrorCode errorCode, string message) : base(message)
        {
            ErrorCode = errorCode;
        }
        
        public AccountAuthorizationException(AccountAuthorizationErrorCode errorCode, string message, Exception innerException): base(message, innerException)
        {
            ErrorCode = errorCode;
        }
    }
}
