/*
 * Shows the details of one sync error: the error text, the account it belongs to, and a toolbar
 * menu whose copy item calls the view model's copy command. It is built with createToolbar set to
 * true, which OnCreateView() needs because it inflates a menu into toolbar.
 */
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Sync;
using System;

namespace PrideTia.Apps.Native.Droid.Dialogs.Sync;

public class SyncErrorDetailsDialogFragment : DialogFragmentBase<SyncErrorDetailsDialogVM>
{
    public SyncErrorDetailsDialogFragment()
        : base(Resource.Layout.DialogSyncErrorDetails, true)
    {
            
    }

    public override void OnCreateView()
    {
        try
        {
            /* This method will always be called after OnCreateView()
             * 
             * toolbar
             * layout
             * disableLayer
             * busyIndicator
             * 
             * */

            var lblErrorDetails = layout.FindViewById<TextView>(Resource.Id.lblErrorDetails);
            lblErrorDetails.Text = ViewModel.ErrorDetails;

            // Account info
            layout.SetAccountInfo(ViewModel.AccountInfo);

            // Toolbar
            toolbar.InflateMenu(Resource.Menu.syncErrorMenu);
            // The click handler is attached after the menu has been inflated into the toolbar that
            // DialogFragmentBase created.
            toolbar.MenuItemClick += Toolbar_MenuItemClick;
        }
        catch (Exception e)
        {
            // Setup errors go to the global handler and are not rethrown to the base OnCreateView.
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

    private void Toolbar_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
    {
        try
        {
            // Only btnCopyText has an action, and clicks on any other item fall through and do
            // nothing.
            if(e.Item.ItemId == Resource.Id.btnCopyText)
            {
                ViewModel.OnCopyTextCommand();
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
