/*
 * Backs the account settings dialog: it wraps each account from CalendarApplication in an
 * AccountVM when the dialog is built. Commands on this dialog open the flow for adding an account
 * or the setup dialog for an existing one. Going back closes all open dialogs, not just this one.
 */
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.ApplicationControl;
using XCalendarApp.ApplicationControl.Accounts;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class AccountSettingsDialogVM : DialogVMBase
    {
        public List<AccountVM> Accounts { get; private set; }

        public AccountSettingsDialogVM()
        {
            // The list is a snapshot taken at construction. Accounts is neither raised as changed
            // nor rebuilt later on.
            List<IAccount> accounts = CalendarApplication.Instance.GetAccounts();
            this.Accounts = accounts.Select(a =>
            {
                return new AccountVM(a);
            }).ToList();

            this.Title = Localizer.GetString("Accounts");
        }

        public void OnAddAccountCommand()
        {
            VMBase.Show(new ChooseAccountDialogVM());
        }

        public override void OnBackCommand()
        {
            this.CloseAllDialogs();
        }

        /// <summary>
        /// Exposes one account's type, description and provider email for display in the list.
        /// </summary>
        public class AccountVM : VMBase
        {
            private IAccount account;

            public AccountVM(IAccount account)
            {
                this.account = account;
            }

            public AccountType AccountType
            {
                get
                {
                    return account.AccountType;
                }
            }

            public string Title
            {
                get
                {
                    return this.account.AccountDescription;
                }
            }

            public string Description
            {
                get
                {
                    return this.account.ProviderAccountEMail;
                }
            }

            public void OnSelectCommand()
            {
                // Assumes every account here is an ICalendarAccount; any other account type would
                // fail this cast. The false value for isNew opens setup on the existing account
                // rather than a new one.
                VMBase.Show(new SetupAccountDialogVM((ICalendarAccount)account, isNew: false));
            }
        }
    }
}
