/*
 * Shows an authorization error for one account and lets the user repair it by opening the
 * connect-account dialog for that account.
 */
using System;
using System.Text;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;

namespace XCalendarApp.Native.ViewModels.Messages
{
    public class AccountErrorMessageVM : VMBase
    {
        private IAccount account;

        public AccountErrorMessageVM(IAccount account)
        {
            this.account = account;
            // The text is formatted with the account type's display title and then the account's
            // provider e-mail, in that order.
            Message = Localizer.GetString("AuthorizationErrorInAccount", 
                AccountTypeFormatter.AccountTypeTitle(account.AccountType), 
                account.ProviderAccountEMail);
        }

        public static string ButtonRepairText { get { return Localizer.GetString("btnRepair"); } }

        public string Message
        {
            get;
            private set;
        }

        /// <summary>
        /// Builds the dialog for the same account type and passes the existing account along.
        /// Because the method is async void, no caller can observe a failure, so any exception is
        /// caught here and handed to the fatal error handler.
        /// </summary>
        public async void OnRepairCommand()
        {
            try
            {
                Show(await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(account.AccountType, account));
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
