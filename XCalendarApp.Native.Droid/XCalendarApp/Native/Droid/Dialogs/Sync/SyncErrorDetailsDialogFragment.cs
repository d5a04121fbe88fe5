/*
 * Shows the details of one sync error: the error text, the account info applied through
 * SetAccountInfo on the layout, and a toolbar menu whose copy item calls OnCopyTextCommand. Errors
 * go to GlobalExceptionHandler.HandleUnexpectedErrorFatal.
 */
using System;
using System.Threading;

using Android.Views;
using Android.Widget;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.ViewModels.Dialogs.Sync;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Sync
{
    public class SyncErrorDetailsDialogFragment : DialogFragmentBase<SyncErrorDetailsDialogVM>
    {
        public SyncErrorDetailsDialogFragment(SyncErrorDetailsDialogVM vm, SemaphoreSlim waitSemaphore) 
            : base(Resource.Layout.dialog_sync_error_details, vm, true, waitSemaphore) { }

        public override void OnCreateView()
        {
            try
            {
                // retrieve view
                var txtErrorDetails = layout.FindViewById<TextView>(Resource.Id.syncDetailsText);
                txtErrorDetails.Text = ViewModel.ErrorDetails;

                layout.SetAccountInfo(ViewModel.AccountTitle, ViewModel.AccountDescription, ViewModel.AccountType);

                // toolbar is only created when the base constructor receives createToolbar as
                // true, as this constructor passes. With false it would be null here and this call
                // would throw.
                toolbar.InflateMenu(Resource.Menu.MenuSyncErrorDetails);
                toolbar.MenuItemClick += Toolbar_MenuItemClick;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        private void Toolbar_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            try
            {
                // Any other menu item id is ignored.
                if (e.Item.ItemId == Resource.Id.mnuItemCopyToClipboard)
                {
                    ViewModel.OnCopyTextCommand();
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
