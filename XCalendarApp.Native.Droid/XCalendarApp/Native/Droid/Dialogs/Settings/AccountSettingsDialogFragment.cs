/*
 * Lists the connected accounts from the view model together with an add button. Tapping a row runs
 * that account's select command, and the add button runs the view model's add-account command. A
 * helper layout's visibility is set once at creation, from whether the list has any entries.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using Button = Android.Widget.Button;
using Controls;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class AccountSettingsDialogFragment : DialogFragmentBase<AccountSettingsDialogVM>
    {
        private AccountListAdapter adapter;

        public AccountSettingsDialogFragment(AccountSettingsDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_AccountSettings, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                Button btn_AddAccount = layout.FindViewById<Button>(Resource.Id.btnAdd);
                ItemsControl lsv_Accounts = layout.FindViewById<ItemsControl>(Resource.Id.lsv_Accounts);
                View lyt_Helper = layout.FindViewById<View>(Resource.Id.lyt_Helper);
                // Evaluated once from Accounts.Count > 0, so 0 accounts gives false and 1 or more
                // gives true. This fragment does not update it when accounts change later.
                lyt_Helper.Visibility = (ViewModel.Accounts.Count > 0).ToVisibility();

                btn_AddAccount.Click += BtnAddAccount_Click;

                // The adapter wraps the view model's Accounts list, and row positions index
                // directly into it.
                adapter = new AccountListAdapter(MainActivity.Instance, ViewModel.Accounts);

                lsv_Accounts.IsItemClickable = true;
                lsv_Accounts.Adapter = adapter;
                lsv_Accounts.ItemClick += ListView_ItemClick;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnAddAccount_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnAddAccountCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        protected void ListView_ItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            try
            {
                // Uses the same pattern as the account type chooser, where the tapped position
                // selects the item at that index.
                adapter[e.Position].OnSelectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public class AccountListAdapter : BaseListAdapter<AccountSettingsDialogVM.AccountVM>
        {
            public AccountListAdapter(Android.App.Activity context, List<AccountSettingsDialogVM.AccountVM> items) : base(Resource.Layout.Item_Account, context, items)
            {
            }

            /// <summary>
            /// Rows use the same Item_Account layout and SetAccountInfo helper as the account type
            /// list.
            /// </summary>
            protected override void GetView(AccountSettingsDialogVM.AccountVM item, View convertView)
            {
                convertView.SetAccountInfo(item.Title, item.Description, item.AccountType);
            }
        }
    }
}
