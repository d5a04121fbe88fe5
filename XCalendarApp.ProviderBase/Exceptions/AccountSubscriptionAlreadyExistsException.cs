/*
 * Exception for a subscription that already exists, with an optional inner exception keeping the
 * underlying cause.
 */
using System;
namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountSubscriptionAlreadyExistsException : Exception
    {
        public AccountSubscriptionAlreadyExistsException(string message) : base(message){ }
        public AccountSubscriptionAlreadyExistsException(string message, Exception innerException) : base(message, innerException) { }
    }
}
