/*
 * Exception signalling blocked account mail, built from a message only.
 */
using System;

namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountMailBlockedException : Exception
    {
        public AccountMailBlockedException(string msg): base(msg)
        {
        }
    }
}
