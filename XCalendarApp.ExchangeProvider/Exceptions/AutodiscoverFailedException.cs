/*
 * Exception type that carries only a message and adds nothing else to Exception.
 */
using System;
using XCalendarApp.ExchangeProvider.Exceptions;

namespace XCalendarApp.ExchangeProvider.Exceptions
{
    public class AutodiscoverFailedException : Exception
    {
        public AutodiscoverFailedException(string message) : base(message)
        {
        }
    }
}
