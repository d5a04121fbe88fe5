/*
 * Builds the account settings dialog from its view model. OnCreateView finds the layout's controls
 * and shows the divider only when ViewModel.Accounts holds at least one entry. It then binds that
 * list through the nested adapter. Taps on the add button and on list rows are forwarded to view
 * model commands, and each call is wrapped so any exception goes to the global fatal error
 * handler.
 */
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Model.Domain.Accounts;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.UI.Droid.Util;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts
{
	public class AccountSettingsDialogFragment : DialogFragmentBase<AccountSettingsDialogVM>
	{
		#region Variables
		/// <summary>
		/// Created in OnCreateView and kept so the item click handler can map a clicked position
		/// back to its AccountVM.
		/// </summary>
		private AccountListAdapter adapter;

		#endregion


		public AccountSettingsDialogFragment ()
			: base (Resource.Layout.DialogAccountSettings)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var btnAddAccount = layout.FindViewById<Button> (Resource.Id.btnAddAccount);
				var listView = layout.FindViewById<ItemsControl> (Resource.Id.accountListView);

				var divider = layout.FindViewById<View> (Resource.Id.divAccounts);
				// With an empty Accounts list the divider gets the Visibility that ToVisibility
				// gives for false; with one or more accounts it gets the value for true.
				divider.Visibility = (ViewModel.Accounts.Count > 0).ToVisibility ();

				btnAddAccount.Click += BtnAddAccount_Click;

				adapter = new AccountListAdapter(this.MainActivity, ViewModel.Accounts);

				listView.IsItemClickable = true;

				listView.Adapter = adapter;
				listView.ItemClick += ListView_ItemClick;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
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

		protected void ListView_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
			try
			{
				// e.Position indexes the adapter, which wraps ViewModel.Accounts, so a tap on the
				// row at position 2 runs the select command of the third account.
				adapter[e.Position].OnSelectCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		public class AccountListAdapter : BaseListAdapter<AccountSettingsDialogVM.AccountVM>
		{
			public AccountListAdapter (Android.App.Activity context, List<AccountSettingsDialogVM.AccountVM> items)
				: base (Resource.Layout.list_account_item, context, items)
			{		
			}


			/// <summary>
			/// Fills the row view passed in, built from list_account_item, with the account's
			/// details through the SetAccountInfo extension.
			/// </summary>
			protected override void GetView (AccountSettingsDialogVM.AccountVM item, View convertView)
			{
				convertView.SetAccountInfo (item);
			}

		}
	}
}
