/*
 * Connects a WebCal account from one server URL. The constructor prefills the URL for a new
 * account or reuses the stored security info on reconnect. OnConnectCommand then overwrites the
 * URL, checks that it is not empty and passes the info to CreateOrReconnectAccount. Connect errors
 * are logged and shown as status text, and anything else reaches the fatal handler.
 */
using System;
using System.Text;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.ExceptionHandling;
using System.Threading.Tasks;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;

namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class ConnectWebCalAccountDialogVM : ConnectAccountDialogBaseVM
    {

        /// <summary>
        /// FormattedValue always returns "1 " followed by the localized word for "Day".
        /// </summary>
        public class SyncVM
        {
            public string FormattedValue
            {
                get { return "1 " + Localizer.GetString("Day"); }
            }
        }

        /// <summary>
        /// Contains the credentials of the WebCal account. 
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
        /// serverUrl is used only for a new account; on reconnect the stored info is used and this
        /// argument is ignored.
        /// </summary>
        public ConnectWebCalAccountDialogVM(IAccount reconnectAccount, string serverUrl = null)
            : base(AccountType.WebCal, reconnectAccount)
        {
			Title = Localizer.GetString("EnterAccountDetails");
			if (!IsReconnect)
			{
				this.AccountSecurityInfo = new AccountSecurityInfo();
				this.AccountSecurityInfo.ServerUrl = serverUrl;

			}
			else
			{
				this.AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
			}
		}

		public void OnConnectCommand(string server)
        {
            // Replaces any prefilled URL with the value passed in, even null or empty, which
            // VerifyUserInput then rejects.
            this.AccountSecurityInfo.ServerUrl = server;

            this.ConnectWebCalAccount();
        }

        private async void ConnectWebCalAccount()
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


        private bool VerifyUserInput()
        {
            // Only emptiness is checked; the URL is not trimmed and gets no scheme, unlike the
            // other connect dialogs.
            return !string.IsNullOrEmpty(AccountSecurityInfo.ServerUrl);
        }

        private async Task Connect()
        {
            try
            {
                try
                {
                    StatusText = "";

                    IsBusy = true;

                    await this.CreateOrReconnectAccount(AccountSecurityInfo, null);

                }

                finally
                {
                    // The busy flag is cleared before the catch below writes the error text.
                    IsBusy = false;
                }
            }
            catch (Exception ex)
            {
                Logger.LogError("Error (re)connecting WebCal account", ex);
                StatusText = GetConnectErrorString(ex);
            }
        }
    }
}
