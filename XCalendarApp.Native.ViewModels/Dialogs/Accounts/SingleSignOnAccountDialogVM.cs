/*
 * Runs a single sign-on connection for a new account or reconnects an existing one. The
 * constructor picks fresh or existing security info and starts the connection at once. Progress is
 * shown through IsBusy. Errors are turned into a status text, with extra instructions when
 * authorization failed.
 */
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using System;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Logging;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class SingleSignOnAccountDialogVM : ConnectAccountDialogBaseVM
    {
        public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

        string statusText;
        public string StatusText
        {
            get
            {
                return statusText;
            }
            protected set
            {
                SetProperty(ref statusText, value);
            }
        }

        public SingleSignOnAccountDialogVM(AccountType accountType, IAccount reconnectAccount)
            : base(accountType, reconnectAccount)
        {
            Title = Localizer.GetString("SingleSignOn");

            // A new connection starts from empty security info; a reconnect reuses the account's
            // stored info.
            if (!IsReconnect)
            {
                AccountSecurityInfo = new AccountSecurityInfo();
            }
            else
            {
                AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
            }

            // Connect is async void and not awaited, so the constructor returns while the
            // connection is still running, and the outcome only shows through IsBusy and
            // StatusText.
            Connect();
        }

        async void Connect()
        {
            try
            {
                // The inner finally clears IsBusy before the outer catch writes the error text, so
                // the busy state ends whether the call succeeds or fails.
                try
                {
                    // Clears any earlier error text before a new attempt.
                    StatusText = "";
                    IsBusy = true;

                    await CreateOrReconnectAccount(AccountSecurityInfo);
                }
                finally
                {
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error (re)connecting WebCal account", ex);
                StatusText = GetConnectErrorString(ex);
                // Only authorization failures get the sign-on instructions appended on a new line;
                // other errors show just the connect error text.
                if (ex is AccountAuthorizationException)
                {
                    StatusText += Environment.NewLine + Localizer.GetString("SingleSignOnAuthorizationInstructions");
                }
            }
        }
    }
}
