/*
 * Shows a dialog that collects a user name, a password and an optional server URL for an account,
 * and passes them to the view model when Connect is pressed. OnCreateView finds the widgets in the
 * layout, sets them up from view-model flags, subscribes to change events on the view model and
 * its AccountSecurityInfo, and then copies the current values into the fields. Later changes to
 * StatusText or to AccountSecurityInfo are pushed back into the widgets. OnCreateView and every
 * event handler send any exception to the global fatal-error handler.
 */
using System;
using System.Threading;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Model.Account;
using XCalendarApp.Model.Base.Account;
using XCalendarApp.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Resources.Strings;

namespace XCalendarApp.Native.Droid.Views.Dialogs.Accounts
{
    public class
        ConnectUsernamePasswordServerAccountDialogFragment : DialogFragmentBase<
            ConnectUsernamePasswordServerAccountDialogVM>
    {
        private EditText txtUserName;
        private EditText txtPassword;
        private EditText txtServer;
        private Button btnConnect;
        private Button btnHelp;
        private TextView txtStatus;

        public ConnectUsernamePasswordServerAccountDialogFragment(ConnectUsernamePasswordServerAccountDialogVM vm,
            SemaphoreSlim waitSemaphore) : base(Resource.Layout.Dialogfragment_Connect_Username_Password, vm, true,
            waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                layout.SetAccountInfo(ViewModel.AccountTitle, ViewModel.AccountDescription, ViewModel.AccountType);
                txtUserName = layout.FindViewById<EditText>(Resource.Id.txtFragmentConnectUsernamePassword_UserName);
                txtPassword = layout.FindViewById<EditText>(Resource.Id.txtFragmentConnectUsernamePassword_Password);
                txtServer = layout.FindViewById<EditText>(Resource.Id.txtFragmentConnectUsernamePassword_Server);
                btnHelp = layout.FindViewById<Button>(Resource.Id.btnFragmentConnectUsernamePassword_Help);
                btnConnect = layout.FindViewById<Button>(Resource.Id.btnFragmentConnectUsernamePassword_Connect);
                txtStatus = layout.FindViewById<TextView>(Resource.Id.txtFragmentConnectUsernamePassword_Status);

                // Gone removes the field from the layout so it takes no space, but
                // BtnConnect_Click still reads its Text, which holds whatever ServerUrl was bound
                // into it.
                txtServer.Visibility = ViewModel.AskServerUrl ? ViewStates.Visible : ViewStates.Gone;

                // When ShowPassword is false, the password field keeps the input type from the
                // layout.
                if (ViewModel.ShowPassword)
                {
                    // Switches the password field to a visible-password variation, so its
                    // characters show as plain text.
                    txtPassword.InputType = InputTypes.ClassText | InputTypes.TextVariationVisiblePassword;
                }

                btnHelp.Click += BtnHelp_Click;
                btnConnect.Click += BtnConnect_Click;

                SetDataBindings();
                BindAccountSecurityInfo();

                // StatusText is set here directly because ViewModel_PropertyChanged only reacts to
                // changes made after it is subscribed.
                txtStatus.Text = ViewModel.StatusText;

                SetKeyboardMargin(layout);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        /// <summary>
        /// Overwrites all three fields together, so any change to AccountSecurityInfo replaces text
        /// the user has typed in every field, not just in the one that changed.
        /// </summary>
        private void BindAccountSecurityInfo()
        {
            txtUserName.Text = ViewModel.AccountSecurityInfo.UserName;
            txtPassword.Text = ViewModel.AccountSecurityInfo.Password;
            txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
        }

        private void SetDataBindings()
        {
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;

            ViewModel.AccountSecurityInfo.PropertyChanged += AccountSecurityInfo_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only StatusText is mirrored into the view, and other property names fall through
                // with no effect.
                switch (e.PropertyName)
                {
                    case nameof(ViewModel.StatusText):
                        txtStatus.Text = ViewModel.StatusText;
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void AccountSecurityInfo_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            // e.PropertyName is not checked, so a change to any one property rebinds all three
            // fields.
            try
            {
                BindAccountSecurityInfo();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnConnect_Click(object sender, EventArgs e)
        {
            try
            {
                // Hides the soft keyboard through the MainActivity singleton before handing off to
                // the view model.
                MainActivity.Instance.HideKeyboard();
                // Sends the fields' raw text, including the server text when that field is hidden,
                // and leaves any checking to the view model.
                ViewModel.OnConnectCommand(txtUserName.Text, txtPassword.Text, txtServer.Text);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnHelp_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnHelpCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
