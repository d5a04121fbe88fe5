using System;

namespace XCalendarApp.ProviderBase.Exceptions
{
    /// <summary>
    /// Exception for possible problems related to the security information, e.g. choosing a wrong client cert to the right account
    /// </summary>
    public class AccountSecurityInfoException : Exception
    {
        /// <summary>
        /// Raised for problems with the account's security details, such as a mismatched client
        /// certificate.
        /// </summary>
        public AccountSecurityInfoException(string message) : base(message)
        {
        }
    }
}
