/*
 * Message-only exception type; it adds no data or behavior to Exception.
 */
using System;

namespace XCalendarApp.ExchangeProvider.Exceptions
{
    public class ExchangeInvalidProperty : Exception
    {
        public ExchangeInvalidProperty(string message)
            : base(message)
        {
        }
    }
}
