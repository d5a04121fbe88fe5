/*
 * Shows the log file text, read once from the view model's Content when the view is created, with
 * a Clear button and a toolbar menu whose copy item runs the view model's copy command.
 */
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Javax.Crypto;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Debug;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using Button = Android.Widget.Button;
using System;

namespace XCalendarApp.Native.Droid.Dialogs.Debug
{
    public class ViewLogfileDialogFragment : DialogFragmentBase<ViewLogfileVM>
    {
        TextView txtLogFile;
        Button btnClear;

        public ViewLogfileDialogFragment(ViewLogfileVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_Debug_ViewLogFile, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                txtLogFile = layout.FindViewById<TextView>(Resource.Id.txtLogFile);
                btnClear = layout.FindViewById<Button>(Resource.Id.btnClear);

                // Text is set only here, so after OnClearCommand this fragment does not reload
                // what it displays.
                txtLogFile.Text = ViewModel.Content;
                btnClear.Click += BtnClear_Click;

                // The toolbar comes from DialogFragmentBase; the menu is inflated into it so
                // menuCopyText can be matched in Toolbar_MenuItemClick.
                toolbar.InflateMenu(Resource.Menu.menu_view_logfile);
                toolbar.MenuItemClick += Toolbar_MenuItemClick;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnClear_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnClearCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void Toolbar_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e)
        {
            try
            {
                // Any other menu item id is ignored.
                if (e.Item.ItemId == Resource.Id.menuCopyText)
                    ViewModel.OnCopyTextCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
