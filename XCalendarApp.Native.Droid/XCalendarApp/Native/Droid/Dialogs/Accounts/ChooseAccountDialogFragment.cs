/*
 * Shows a dialog listing account types to add, and tapping a row runs that item's select command
 * on its view model. OnCreateView binds the view model's Accounts list to an ItemsControl through
 * AccountTypeListAdapter and then publishes the fragment in the static Instance. OnDestroyView
 * clears Instance and dismisses any open snackbar. While the view exists,
 * ShowSnackbarDefaultChromeBrowser can show one persistent snackbar whose Info action records an
 * analytics event and opens a help page in the browser.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Google.Android.Material.Snackbar;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Web;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using Controls;
using static XCalendarApp.Native.ViewModels.Dialogs.Accounts.ChooseAccountDialogVM;

namespace XCalendarApp.Native.Droid.Dialogs.Accounts
{
    public class ChooseAccountDialogFragment : DialogFragmentBase<ChooseAccountDialogVM>
    {
        /// <summary>
        /// Holds this fragment only between OnCreateView and OnDestroyView and is null outside that
        /// window, so anything reading it must check for null first.
        /// </summary>
        public static ChooseAccountDialogFragment Instance;
        private AccountTypeListAdapter adapter;
        /// <summary>
        /// Non-null while a snackbar from ShowSnackbarDefaultChromeBrowser is showing, and it keeps
        /// a second one from being stacked on top.
        /// </summary>
        private Snackbar currentSnackbar = null;

        public ChooseAccountDialogFragment(ChooseAccountDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_ChooseAccount, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                ItemsControl lsv_AccountTypes = layout.FindViewById<ItemsControl>(Resource.Id.lsv_Accounts);
                lsv_AccountTypes.IsItemClickable = true;
                adapter = new AccountTypeListAdapter(MainActivity.Instance, ViewModel.Accounts);
                lsv_AccountTypes.Adapter = adapter;
                lsv_AccountTypes.ItemClick += ListView_ItemClick;
                // Set last, so Instance is published only after the list is wired; if an earlier
                // step throws, it stays unset.
                Instance = this;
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
                // The adapter's items are the view model's Accounts list, so e.Position picks the
                // item at the same index as the tapped row.
                adapter[e.Position].OnSelectCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        public override void OnDestroyView()
        {
            // A LengthIndefinite snackbar never goes away on its own, so it is dismissed here
            // before the view it is anchored to is torn down.
            if(currentSnackbar != null)
            {
                currentSnackbar.Dismiss();
                currentSnackbar = null;
            }
            Instance = null;
            base.OnDestroyView();
        }

        public void ShowSnackbarDefaultChromeBrowser()
        {
            // While a snackbar is already showing, repeated calls do nothing.
            if (currentSnackbar == null)
            {
                currentSnackbar = Snackbar
                    .Make(View, Localizer.GetString("msgUseChromeDefaultBrowser"), Snackbar.LengthIndefinite)
                    .SetAction(Localizer.GetString("Info"), view =>
                    {
                        DallaLinAnalytics.TrackEvent(AnalyticsEventCategory.Action, AnalyticsEventAction.OAuth_Readme);
                        WebBrowser.OpenUrl("https://support.google.com/chrome/answer/95417?co=GENIE.Platform%3DAndroid&hl=en");
                    });
                currentSnackbar.Show();
            }
        }

        public class AccountTypeListAdapter : BaseListAdapter<AccountTypeVM>
        {
            public AccountTypeListAdapter(Android.App.Activity context, List<AccountTypeVM> items) : base(Resource.Layout.Item_Account, context, items)
            {
            }

            /// <summary>
            /// Fills a recycled Item_Account row from the item, using the same SetAccountInfo
            /// helper as the account settings list.
            /// </summary>
            protected override void GetView(AccountTypeVM item, View convertView)
            {
                convertView.SetAccountInfo(item.Title, item.Description, item.AccountType);
            }
        }
    }
}
