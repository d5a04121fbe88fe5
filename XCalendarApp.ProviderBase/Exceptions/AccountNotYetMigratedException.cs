/*
 * Exception signalling an account not yet migrated, carrying only a message.
 */
using System;

namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountNotYetMigratedException : Exception
    {
        public AccountNotYetMigratedException(string msg)
            : base(msg)
        {
        }
    }
}
