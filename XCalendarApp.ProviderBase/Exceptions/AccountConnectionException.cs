/*
 * Exception for account connection failures, taking a message and optionally the underlying
 * exception as its inner cause.
 */
using System;
namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountConnectionException : Exception
    {
        public AccountConnectionException(string message) : base(message) { }
        public AccountConnectionException(string message, Exception innerException) : base(message, innerException) {}
    }
}
