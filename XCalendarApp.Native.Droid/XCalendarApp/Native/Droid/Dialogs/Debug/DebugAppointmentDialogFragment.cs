/*
 * Shows a debug text dump of an appointment and adds a toolbar action to copy it. OnCreateView
 * writes DebugAppointmentDialogVM.Content into the text view and adds a menu whose copy item calls
 * OnCopyTextCommand. Errors go to the global fatal handler.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Debug {

    using Android.Views;
    using Android.Widget;
    using AndroidX.AppCompat.Widget;
    using BraneLin.Apps.Common.ExceptionHandling;
    using Native.Droid.Util;
    using PrideTia.Apps.Native.Droid.Dialogs;
    using System;
    using ViewModels.Dialogs.Debug;

    public class DebugAppointmentDialogFragment : DialogFragmentBase<DebugAppointmentDialogVM> {

        private TextView txtContent;

        public DebugAppointmentDialogFragment() : base(Resource.Layout.DebugAppointmentDialog, true, false) {
        }

        public override void OnCreateView() {
            try {
                txtContent = layout.FindViewById<TextView>(Resource.Id.txtContent);
                // Content is read once when the view is created. Later changes to it are not
                // shown.
                txtContent.Text = ViewModel.Content;

                toolbar.InflateMenu(Resource.Menu.debug_appointment_menu);
                toolbar.MenuItemClick += Toolbar_MenuItemClick;
            } catch (Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
            }
        }

        private void Toolbar_MenuItemClick(object sender, AndroidX.AppCompat.Widget.Toolbar.MenuItemClickEventArgs e) {
            try {
                // Only the copy item is handled. Any other menu item does nothing.
                if(e.Item.ItemId == Resource.Id.mnuCopyText) {
                    ViewModel.OnCopyTextCommand();
                }
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(Toolbar_MenuItemClick));
            }
        }
    }
}
