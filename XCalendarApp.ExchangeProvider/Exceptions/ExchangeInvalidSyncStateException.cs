/*
 * Exception type taking just a message, passed unchanged to the base Exception constructor.
 */
using System;
using XCalendarApp.ExchangeProvider.Exceptions;

namespace XCalendarApp.ExchangeProvider.Exceptions
{
    public class ExchangeInvalidSyncStateException : Exception
    {
        public ExchangeInvalidSyncStateException(string message)
            : base(message)
        {
        }
    }
}
