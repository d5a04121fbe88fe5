/*
 * Collects Exchange credentials from the dialog, checks them, turns the server address into an EWS
 * endpoint and hands the result to CreateOrReconnectAccount. A new account starts with
 * AutoDiscover on, so only e-mail and password are needed at first. If a connect attempt fails
 * while AutoDiscover is on, it is switched off and the user is told, so the next attempt also
 * needs a server URL and user name. OnConnectCommand starts an async void chain whose unhandled
 * errors go to the fatal handler.
 */
using System;
using System.Text;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using System.Threading.Tasks;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class ConnectExchangeAccountDialogVM : ConnectAccountDialogBaseVM
    {
        /// <summary>
        /// Contains the credentials of the Exchange account. 
        /// Bound to the Credential UI.
        /// </summary>
        public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

        private string statusText;
        /// <summary>
        /// The status text. Contains status messages about the ongoing connect operation.
        /// </summary>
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

        /// <summary>
        /// On reconnect, reconnectAccount must be non-null because its AccountSecurityInfo is read
        /// without a null check.
        /// </summary>
        public ConnectExchangeAccountDialogVM(IAccount reconnectAccount)
            : base(AccountType.Exchange, reconnectAccount)
        {
			Title = Localizer.GetString("EnterAccountDetails");
			if (!IsReconnect)
			{
				// AccountSecurityStatus is preset to AccepedNoConfiguration before anything is
				// sent to the server.
				this.AccountSecurityInfo = new AccountSecurityInfo()
				{
					AutoDiscover = true,
					AccountSecurityStatus = AccountSecurityStatus.AccepedNoConfiguration
				};
			}
			else
			{
                // A reconnect starts from the account's stored security info, including its
                // AutoDiscover setting, instead of a fresh object.
                this.AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
            }
		}


		/// <summary>
		/// All five fields are overwritten, even with empty values, before validation runs;
		/// AutoDiscover is not taken from this input.
		/// </summary>
		public void OnConnectCommand(string eMailAdress, string serverUrl, string domain, string userName, string password)
        {
            AccountSecurityInfo.EMailAdress = eMailAdress;
            AccountSecurityInfo.ServerUrl = serverUrl;
            AccountSecurityInfo.Domain = domain;
            AccountSecurityInfo.UserName = userName;
            AccountSecurityInfo.Password = password;

            this.ConnectExchangeAccount();
        }

        /// <summary>
        /// async void: the caller cannot await this, so the catch here is the last stop for errors
        /// that Connect does not handle itself.
        /// </summary>
        private async void ConnectExchangeAccount()
        {

            try
            {

                if (!this.VerifyUserInput())
                {
					StatusText = Localizer.GetString("Dialog_InvalidUserInput");
					return;
                }

                await this.Connect();

            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// E-mail and password are always required; server URL and user name are required only once
        /// AutoDiscover is off. For example, after a failed autodiscovery, a retry with an empty
        /// server gives Dialog_InvalidUserInput.
        /// </summary>
        private bool VerifyUserInput()
        {
            var ret = !string.IsNullOrEmpty(AccountSecurityInfo.EMailAdress)
              && !string.IsNullOrEmpty(AccountSecurityInfo.Password);

            if (!AccountSecurityInfo.AutoDiscover)
            {
                ret = ret && !string.IsNullOrEmpty(AccountSecurityInfo.ServerUrl)
                    && !string.IsNullOrEmpty(AccountSecurityInfo.UserName);
            }

            return ret;
        }

        private async Task Connect()
        {
            try
            {
                try
                {
                    var serverUrl = AccountSecurityInfo.ServerUrl;
                    // An empty server URL is left untouched so autodiscovery can run without one.
                    if (!string.IsNullOrEmpty(serverUrl))
                    {
                        if (!serverUrl.ToLower().StartsWith("http"))
                        {
                            serverUrl = "https://" + serverUrl;
                        }
                        if (!serverUrl.ToLower().EndsWith("/ews/exchange.asmx"))
                        {
                            serverUrl += "/EWS/Exchange.asmx";
                        }
                        AccountSecurityInfo.ServerUrl = serverUrl;
                    }

                    StatusText = "";
					// Only trailing whitespace is removed, and this happens after validation has
					// passed.
					AccountSecurityInfo.Domain = AccountSecurityInfo.Domain?.TrimEnd();
                    AccountSecurityInfo.UserName = AccountSecurityInfo.UserName?.TrimEnd();
                    AccountSecurityInfo.Password = AccountSecurityInfo.Password?.TrimEnd();
                    AccountSecurityInfo.EMailAdress = AccountSecurityInfo.EMailAdress?.TrimEnd();

                    IsBusy = true;

                    await CreateOrReconnectAccount(AccountSecurityInfo, null);

                }
                finally
                {
                    // The busy flag is cleared here even on failure, before the outer catch sets
                    // the status text.
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                // The first failure with AutoDiscover on is not logged. The flag is turned off and
                // the method returns, so VerifyUserInput then asks for the server URL and user
                // name.
                if (AccountSecurityInfo.AutoDiscover)
                {
                    AccountSecurityInfo.AutoDiscover = false;
                    StatusText = Localizer.GetString("AutodiscoveryFailed");
                    return;
                }

                Logger.LogError("Error (re)connecting Exchange account", ex);

                // Later failures are logged and shown as text built by GetConnectErrorString.
                StatusText = GetConnectErrorString(ex);
            }
        }


        public void OnHelpCommand()
        {
            try
            {
                WebBrowser.OpenUrl(@"https://www.appvendor.example/support/faq/configuring_exchange");
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

    }
}
