/*
 * Shows the account types a user can pick from by binding ViewModel.Accounts to a list whose row
 * taps run the chosen type's select command. While its view exists, the fragment publishes itself
 * in the static Instance field, so other code can reach it and call
 * ShowSnackbarDefaultChromeBrowser. OnDestroyView dismisses any snackbar and clears Instance
 * again. Errors during setup and in clicks go to the global fatal handler.
 */
using System;
using System.Collections.Generic;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.UI.Droid.Util;
using Google.Android.Material.Snackbar;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;
using PrideTia.Apps.ViewModels;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts
{
	public class ChooseAccountDialogFragment : DialogFragmentBase<ChooseAccountDialogVM>
	{
		private AccountTypeListAdapter adapter;
		/// <summary>
		/// Null when no snackbar is held; ShowSnackbarDefaultChromeBrowser checks it so a second
		/// message is not stacked on the first.
		/// </summary>
		private Snackbar currentSnackbar;

		public class AccountTypeListAdapter : BaseListAdapter<ChooseAccountDialogVM.AccountTypeVM>
		{
			public AccountTypeListAdapter (Android.App.Activity context, List<ChooseAccountDialogVM.AccountTypeVM> items)
				: base (Resource.Layout.list_account_item, context, items)
			{		
			}


			protected override void GetView(ChooseAccountDialogVM.AccountTypeVM item, View convertView)
			{
				convertView.SetAccountInfo (item);
			}
		}

		public ChooseAccountDialogFragment ()
			: base (Resource.Layout.DialogChooseAccount)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var listView = layout.FindViewById<ItemsControl> (Resource.Id.accountListView);

				listView.IsItemClickable = true;

				adapter = new AccountTypeListAdapter(this.MainActivity, ViewModel.Accounts);
				listView.Adapter = adapter;
                listView.ItemClick += ListView_ItemClick;

				// Assigned last, after the list is wired, so Instance is published only when the
				// setup above has not thrown.
				Instance = this;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}
		}

		protected void ListView_ItemClick(object sender, Android.Widget.AdapterView.ItemClickEventArgs e)
		{
			try
			{
				adapter[e.Position].OnSelectCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		public override void OnDestroyView()
		{
			// The snackbar belongs to this fragment's view, which is being torn down, so it is
			// dismissed and the field reset.
			if (currentSnackbar != null)
			{
				currentSnackbar.Dismiss ();
				currentSnackbar = null;
			}

			// Cleared so code reading Instance does not reach a fragment whose view is gone.
			Instance = null;

			base.OnDestroyView ();
		}

		public void ShowSnackbarDefaultChromeBrowser()
		{
			// Does nothing while a snackbar is already held, so repeated calls show the message
			// only once until OnDestroyView resets the field.
			if (currentSnackbar == null)
			{
				var localizer = XDependencyService.Get<ILocalizer>();

				// LengthIndefinite keeps the message on screen until it is dismissed. The Info
				// action records a tracking event and then opens a fixed help page.
				currentSnackbar = Snackbar.Make (this.View, localizer.GetString("msgUseChromeDefaultBrowser"), Snackbar.LengthIndefinite).
					SetAction (localizer.GetString("Info"), 
						(view) => {
							VMBase.TrackEvent("HelpDefaultChromeBrowserClicked");
							VMBase.OpenUrl("https://support.google.com/chrome/answer/95417?co=GENIE.Platform%3DAndroid&hl=en");
						});

				currentSnackbar.Show ();
			}
		}

		/// <summary>
		/// Set in OnCreateView and set back to null in OnDestroyView.
		/// </summary>
		public static ChooseAccountDialogFragment Instance;
	}
}
