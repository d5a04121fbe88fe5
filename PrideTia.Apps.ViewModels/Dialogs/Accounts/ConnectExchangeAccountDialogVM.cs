/*
 * Collects Exchange details (e-mail, optional server URL, domain, user name and password) and
 * passes them to the shared create-or-reconnect step. New accounts start with autodiscovery on,
 * and reconnects use the existing account's AccountSecurityInfo. OnConnectCommand copies the
 * entered values in and ConnectExchangeAccount validates them. Connect then trims the values,
 * completes the server URL to the EWS endpoint and calls CreateOrReconnectAccount. A first failure
 * with autodiscovery on switches it off and asks for manual details instead of reporting an error.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public class ConnectExchangeAccountDialogVM : ConnectAccountDialogBaseVM
    {
        private string statusText;

        public AccountSecurityInfo AccountSecurityInfo { get; protected set; }

        public string StatusText
        {
            get => statusText;
            protected set => SetProperty(ref statusText, value);
        }

        /// <summary>
        /// The account type is always Exchange, whatever type the caller queried.
        /// </summary>
        public ConnectExchangeAccountDialogVM(IBaseAccount reconnectAccount) : base(AccountType.Exchange, reconnectAccount)
        {
            Title = Localizer.GetString("EnterAccountDetails");

            if (!IsReconnect)
            {
                AccountSecurityInfo = new AccountSecurityInfo
                {
                    AutoDiscover = true
                };
            }
            else
                AccountSecurityInfo = reconnectAccount.AccountSecurityInfo;
        }

        public void OnConnectCommand(string eMailAdress, string serverUrl, string domain, string userName, string password)
        {
            AccountSecurityInfo.EMailAdress = eMailAdress;
            AccountSecurityInfo.ServerUrl = serverUrl;
            AccountSecurityInfo.Domain = domain;
            AccountSecurityInfo.UserName = userName;
            AccountSecurityInfo.Password = password;

            ConnectExchangeAccount();
        }

        /// <summary>
        /// Async void; a validation failure sets StatusText, and errors not handled inside Connect
        /// go to the fatal handler.
        /// </summary>
        private async void ConnectExchangeAccount()
        {
            try
            {
                if (!VerifyUserInput())
                {
                    StatusText = Localizer.GetString("Dialog_InvalidUserInput");
                    return;
                }

                await Connect();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private bool VerifyUserInput()
        {
            bool success = !string.IsNullOrEmpty(AccountSecurityInfo.EMailAdress) && !string.IsNullOrEmpty(AccountSecurityInfo.Password);
            // With autodiscovery off, the server URL and user name become required too; e-mail and
            // password are always required.
            if (!AccountSecurityInfo.AutoDiscover)
                success = success && !string.IsNullOrEmpty(AccountSecurityInfo.ServerUrl) && !string.IsNullOrEmpty(AccountSecurityInfo.UserName);

            return success;
        }

        private async Task Connect()
        {
            try
            {
                //-- Tasteneingabe bereinigen
                AccountSecurityInfo.Domain = AccountSecurityInfo.Domain?.TrimEnd();
                // Only trailing whitespace is removed, and null values stay null.
                AccountSecurityInfo.UserName = AccountSecurityInfo.UserName?.TrimEnd();
                AccountSecurityInfo.Password = AccountSecurityInfo.Password?.TrimEnd();
                AccountSecurityInfo.EMailAdress = AccountSecurityInfo.EMailAdress?.TrimEnd();

                //-- ServerUrl
                var serverUrl = AccountSecurityInfo.ServerUrl;
                if (!string.IsNullOrEmpty(serverUrl))
                {
                    if (!serverUrl.ToLower().StartsWith("http"))
                        serverUrl = "https://" + serverUrl;

                    if (!serverUrl.ToLower().EndsWith("/ews/exchange.asmx"))
                        serverUrl = serverUrl + "/EWS/Exchange.asmx";

                    AccountSecurityInfo.ServerUrl = serverUrl;
                }

                //-- Verbinden
                StatusText = "";
                IsBusy = true;

                await CreateOrReconnectAccount(AccountSecurityInfo, null);
            }
            catch (Exception ex)
            {
                // A first failure with autodiscovery on is not logged; it switches autodiscovery
                // off, so the next attempt must pass the stricter validation that requires server
                // URL and user name.
                if (AccountSecurityInfo.AutoDiscover)
                {
                    AccountSecurityInfo.AutoDiscover = false;
                    StatusText = Localizer.GetString("AutodiscoveryFailed");
                }
                else
                {
                    Logger.LogError("Error (re)connecting Exchange account", ex);
                    StatusText = GetConnectErrorString(ex);
                }
            }
            finally
            {
                // Runs on every path, so the busy state is cleared after success, after failure
                // and after the autodiscovery fallback.
                IsBusy = false;
            }
        }

        public void OnHelpCommand()
        {
            XDependencyService.Get<IAccountHelpInfo>().ShowHelpConfiguring(AccountType);
        }
    }
}
