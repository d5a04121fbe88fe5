/*
 * Holds what every connect-account dialog shares and chooses which concrete dialog to build for an
 * account type. The constructor decides between adding and reconnecting by whether an existing
 * account was passed. It then sets the title and the AccountInfo header, taken either from the
 * type's formatter texts or from the existing account's description and e-mail. Subclasses collect
 * credentials, call CreateOrReconnectAccount to hand everything to the IVMCreateOrReconnectAccount
 * service, and use GetConnectErrorString for failure messages. CreateConnectAccountDialogVM
 * queries the authorization mode for the type and maps each mode to a dialog class.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.Queries.Accounts;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public abstract class ConnectAccountDialogBaseVM : DialogVMBase
    {
        public AccountType AccountType { get; private set; }

        public IAccountInfo AccountInfo { get; private set; }

        /// <summary>
        /// Null means a new account is being added; a non-null value is the account whose
        /// authorization is being renewed, and IsReconnect derives from it.
        /// </summary>
        protected IBaseAccount reconnectAccount = null;

        protected bool IsReconnect => (reconnectAccount != null);

        public ConnectAccountDialogBaseVM(AccountType accountType, IBaseAccount reconnectAccount)
        {
            AccountType = accountType;
            this.reconnectAccount = reconnectAccount;

            // On reconnect the header uses the existing account's own description and e-mail
            // rather than the generic type texts.
            if (!IsReconnect)
            {
                Title = Localizer.GetString("ConnectAccountDialogTitle", accountType);

                AccountInfo = new AccountInfo()
                {
                    AccountType = accountType,
                    Title = AccountTypeFormatter.AccountTypeTitle(accountType),
                    Description = AccountTypeFormatter.AccountTypeDescription(accountType)
                };
            }
            else
            {
                Title = Localizer.GetString("ReconnectAccountDialogTitle");

                AccountInfo = new AccountInfo()
                {
                    AccountType = accountType,
                    Title = reconnectAccount.AccountDescription,
                    Description = reconnectAccount.ProviderAccountEMail
                };
            }
        }

        /// <summary>
        /// Passing reconnectAccount along lets one service call serve both adding and reconnecting;
        /// accountOptions stays null for dialogs without extra settings.
        /// </summary>
        protected async Task CreateOrReconnectAccount(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions = null)
        {
            var createOrReconnectAccount = XDependencyService.Get<IVMCreateOrReconnectAccount>();
            await createOrReconnectAccount.CreateOrReconnectAccount(AccountType, reconnectAccount, accountSecurityInfo, accountOptions);
        }

        protected string GetConnectErrorString(Exception ex)
        {
            string msg;
            // Both message forms include the exception message; only the add form also names the
            // account type.
            if (IsReconnect)
                msg = Localizer.GetString("ErrorUpdatingAccountAuthorization", ex.Message);
            else
                msg = Localizer.GetString("ErrorAddingAccount", AccountType, ex.Message);

            return msg;
        }

        public static async Task<DialogVMBase> CreateConnectAccountDialogVM(AccountType accountType, IBaseAccount reconnectAccount)
        {
            var accountAuthorizationModeQuery = new AccountAuthorizationModeQuery(accountType);
            var accountAuthorizationMode = await Mediator.SendAsync<AccountAuthorizationModeQuery, AccountAuthorizationMode>(accountAuthorizationModeQuery);

            // Only the two OAuth modes need an awaited Init before the dialog is returned; every
            // other mode returns a freshly constructed dialog.
            switch (accountAuthorizationMode)
            {
                case AccountAuthorizationMode.OAuth:
                    var oauthVM = new ConnectOAuthAccountDialogVM(accountType, reconnectAccount, false);
                    await oauthVM.Init();
                    return oauthVM;

                case AccountAuthorizationMode.OAuthSecure:
                    // Same dialog class as plain OAuth; the third argument set to true is what
                    // distinguishes the secure mode.
                    var wuebbyOauthVM = new ConnectOAuthAccountDialogVM(accountType, reconnectAccount, true);
                    await wuebbyOauthVM.Init();
                    return wuebbyOauthVM;

                case AccountAuthorizationMode.Exchange:
                    // The Exchange dialog always passes AccountType.Exchange to the base itself,
                    // so the queried type is not handed on.
                    return new ConnectExchangeAccountDialogVM(reconnectAccount);

                case AccountAuthorizationMode.WebCal:
                    return new ConnectWebCalAccountDialogVM(reconnectAccount, null);

                case AccountAuthorizationMode.CaldavUsernamePassword:
                    // The two flags are askServerUrl and advancedOptionsAllowed. The plain mode
                    // sets neither, the Server mode asks for a URL, and the Options mode also
                    // allows the advanced CalDAV settings.
                    return new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, false, false);

                case AccountAuthorizationMode.CaldavUsernamePasswordServer:
                    return new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, true, false);

                case AccountAuthorizationMode.CaldavUsernamePasswordServerOptions:
                    return new ConnectCaldavAccountDialogVM(accountType, reconnectAccount, true, true);

                case AccountAuthorizationMode.SingleSignOn:
                    return new SingleSignOnAccountDialogVM(accountType, reconnectAccount);

                default:
                    // Any mode without a case here throws, so a new mode needs its own case.
                    throw ExceptionCreator.CreateNotImplementedException();
            }
        }
    }
}
