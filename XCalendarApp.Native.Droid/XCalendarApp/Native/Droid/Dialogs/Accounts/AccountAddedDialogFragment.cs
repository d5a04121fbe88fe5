/*
 * Shows the dialog that follows a newly added account and binds its three buttons to
 * AccountAddedDialogVM: add another account, set up colors, or close. DialogFragmentBase supplies
 * the inflated layout and the ViewModel. Each click handler forwards to one view-model command.
 * Any exception is passed to the fatal global handler rather than propagating out of the Android
 * click callback.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Accounts {
    using Android.Widget;
    using BraneLin.Apps.Common.ExceptionHandling;
    using PrideTia.Apps.Native.Droid.Dialogs;
    using System;
    using ViewModels.Dialogs.Accounts;

    public class AccountAddedDialogFragment : DialogFragmentBase<AccountAddedDialogVM> {

        private Button btnSetupColors;
        private Button btnAddAnother;
        private Button btnClose;


        public AccountAddedDialogFragment() : base(Resource.Layout.AccountAddedDialog, true, false) {
        }

        /// <summary>
        /// Reads from the base class's layout field, so the base must have inflated the layout
        /// before this override runs.
        /// </summary>
        public override void OnCreateView() {
            try {
                btnSetupColors = layout.FindViewById<Button>(Resource.Id.btnSetupColors);
                btnClose = layout.FindViewById<Button>(Resource.Id.btnClose);
                // The add-another button is looked up by the id btnAddAccount, not by a name
                // matching the field.
                btnAddAnother = layout.FindViewById<Button>(Resource.Id.btnAddAccount);

                btnAddAnother.Click += BtnAddAnother_Click;
                btnSetupColors.Click += BtnColors_Click;
                btnClose.Click += BtnClose_Click;
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(OnCreateView));
            }
        }

        private void BtnAddAnother_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnAddOtherAccountCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnAddAnother_Click));
            }
        }

        private void BtnColors_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnSetupColorsCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnColors_Click));
            }
        }

        private void BtnClose_Click(object sender, EventArgs e) {
            try {
                ViewModel.OnCloseCommand();
            } catch(Exception ex) {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex, nameof(BtnClose_Click));
            }
        }
    }
}
