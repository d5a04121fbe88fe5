/*
 * Shows the accounts already set up as a list of selectable items and starts the add-account flow
 * on request. Each IBaseAccount is wrapped in an AccountVM that exposes its type, description and
 * provider e-mail. Selecting an item hands the wrapped account to the callback the caller passed
 * in. Adding an account awaits ChooseAccountDialogVM.Create and then shows the resulting dialog,
 * while the back command calls CloseAllDialogs.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.Queries.Accounts;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts
{
    public class AccountSettingsDialogVM : DialogVMBase
    {
        public List<AccountVM> Accounts { get; private set; }

        public AccountSettingsDialogVM(List<IBaseAccount> accounts, Action<IBaseAccount> onSelectAction)
        {
            // Items keep the order of the given list and all share one callback; a null list makes
            // Select throw.
            Accounts = accounts.Select(a => new AccountVM(a, onSelectAction)).ToList();

            Title = Localizer.GetString("Accounts");
        }

        /// <summary>
        /// Nothing can await an async void handler, so any failure in creating or showing the
        /// picker must be caught here and goes to the fatal handler.
        /// </summary>
        public async void OnAddAccountCommand()
        {
            try
            {
                var adDialog = await ChooseAccountDialogVM.Create();
                Show(adDialog);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public override void OnBackCommand()
        {
            CloseAllDialogs();
        }

        // -------------------------------------------------------------------------------------------------------------------------------
        #region AccountVM

        public class AccountVM : VMBase, IAccountInfo
        {
            private IBaseAccount _account;
            private Action<IBaseAccount> _onSelectAction;

            public AccountVM(IBaseAccount account, Action<IBaseAccount> onSelectAction)
            {
                _account = account;
                _onSelectAction = onSelectAction;
            }

            public AccountType AccountType => _account.AccountType;

            public string Title => _account.AccountDescription;

            public string Description => _account.ProviderAccountEMail;

            public void OnSelectCommand()
            {
                // With a null callback, selecting an item does nothing.
                if (_onSelectAction != null)
                    _onSelectAction(_account);
            }
        }

        #endregion AccountVM
    }
}
