/*
 * Exception for a subscription the account does not support, with an optional inner exception
 * keeping the underlying cause.
 */
using System;

namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountSubscriptionNotSupportedException : Exception
    {
        public AccountSubscriptionNotSupportedException(string message) : base(message){ }
        public AccountSubscriptionNotSupportedException(string message, Exception innerException) : base(message, innerException) { }
    }
}
