/*
 * Exception for OAuth connection failures; the two-argument form puts a code in front of the
 * message.
 */
using System;
namespace XCalendarApp.ProviderBase.Exceptions
{
    public class AccountOAuthConnectException : Exception
    {
        public AccountOAuthConnectException(string message)
            : base(message)
        { }

        public AccountOAuthConnectException(string message, string code)
            : base(string.Format("{0}: {1}", (code ?? ""), (message ?? "")))
        { }
    }
}
