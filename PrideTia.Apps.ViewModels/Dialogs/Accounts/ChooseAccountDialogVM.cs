/*
 * Lists the account types that can be added and opens the matching connect dialog for the one the
 * user picks. Create sends an AvailableAccountTypesQuery through the Mediator and builds the
 * dialog from the returned types. Each type is wrapped in an AccountTypeVM whose title and
 * description come from AccountTypeFormatter. Selecting a type checks for an internet connection
 * first. With a connection, CreateConnectAccountDialogVM picks the dialog for the type's
 * authorization mode; without one, an error alert is shown instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Connectivity;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.Queries.Accounts;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public class ChooseAccountDialogVM : DialogVMBase
    {
        public List<AccountTypeVM> Accounts { get; private set; }

        public string NoAccountsText { get; private set; }

        public bool NoAccountsTextVisible { get; private set; }

        /// <summary>
        /// Query failures are not caught here; they reach the awaiting caller, such as the add
        /// command of the account settings dialog.
        /// </summary>
        public async static Task<ChooseAccountDialogVM> Create()
        {
            var availableAccountTypesQuery = new AvailableAccountTypesQuery();
            var accounts = await Mediator.SendAsync<AvailableAccountTypesQuery, List<AccountType>>(availableAccountTypesQuery);
            return new ChooseAccountDialogVM(accounts);
        }

        /// <summary>
        /// Private, so instances come only from Create, which supplies the queried type list.
        /// </summary>
        private ChooseAccountDialogVM(List<AccountType> accounts)
        {
            Accounts = accounts.Select(a => new AccountTypeVM(a)).ToList();

            Title = Localizer.GetString("ChooseAccountTypeDialogTitle");
        }

        public override void OnBackCommand()
        {
            CloseAllDialogs();
        }

        // -------------------------------------------------------------------------------------------------------------------------------
        #region AccountTypeVM

        public class AccountTypeVM : VMBase, IAccountInfo
        {
            public AccountType AccountType { get; protected set; }

            public AccountTypeVM(AccountType accountType)
            {
                AccountType = accountType;
            }

            public string Title => AccountTypeFormatter.AccountTypeTitle(AccountType);

            public string Description => AccountTypeFormatter.AccountTypeDescription(AccountType);

            /// <summary>
            /// Async void, so errors from the connectivity check, dialog creation or the alert are
            /// caught here and sent to the fatal handler.
            /// </summary>
            public async void OnSelectCommand()
            {
                try
                {
                    if (NetworkConnection.IsInternetAvailable())
                    {
                        // Passing null as the account to reconnect makes the connect dialog treat
                        // this as adding a new account.
                        var dialog = await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(AccountType, null);
                        Show(dialog);
                    }
                    else
                    {
                        await Alert.ShowError(Localizer.GetString("AddAccountImpossibleNoInternet"), null);
                    }
                }
                catch (Exception ex)
                {
                    GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                }
            }
        }

        #endregion AccountTypeVM
    }
}
