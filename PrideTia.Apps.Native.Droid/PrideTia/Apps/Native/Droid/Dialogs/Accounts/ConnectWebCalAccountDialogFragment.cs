/*
 * Binds the dialog for connecting a WebCal account to its view-model. OnCreateView fills the
 * server field and status text from the view-model, wires the Connect button, then subscribes to
 * PropertyChanged so the status line follows StatusText. The server field is not pushed back on
 * each edit; its current text goes to OnConnectCommand only when Connect is tapped. Any exception
 * in these handlers goes to the global fatal error handler.
 */
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Java.Lang;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts
{
    public class ConnectWebCalAccountDialogFragment : DialogFragmentBase<ConnectWebCalAccountDialogVM>
    {
        //======================================================================
        #region Private Fields

        private EditText txtServer;
        private Button btnConnect;
        private TextView txtStatus;

        #endregion
        //======================================================================
        #region Construction

        public ConnectWebCalAccountDialogFragment() : base(Resource.Layout.DialogConnectWebCalAccount, true, false)
        {
        }

        #endregion
        //======================================================================
        #region Overriden Methods

        public override void OnCreateView()
        {
            try
            {
                layout.SetAccountInfo(ViewModel.AccountInfo);

                // The views are looked up before SetDataBindings, so txtStatus is assigned by the
                // time PropertyChanged can update it.
                txtServer = layout.FindViewById<EditText>(Resource.Id.txtServer);
                btnConnect = layout.FindViewById<Button>(Resource.Id.btnConnect);
                txtStatus = layout.FindViewById<TextView>(Resource.Id.txtStatus);

                txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
                // Initial status is copied once here; later changes arrive through
                // ViewModel_PropertyChanged.
                txtStatus.Text = ViewModel.StatusText;

                btnConnect.Click += BtnConnect_Click;

                SetDataBindings();
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        #endregion
        //======================================================================
        #region Private DataBinding

        private void SetDataBindings()
        {
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        }

        private void ViewModel_PropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
        {
            try
            {
                // Only StatusText is mirrored; other property changes are ignored.
                if (e.PropertyName == nameof(ViewModel.StatusText))
                {
                    txtStatus.Text = ViewModel.StatusText;
                }
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #endregion
        //======================================================================
        #region Event Handlers

        private void BtnConnect_Click(object sender, System.EventArgs e)
        {
            try
            {
                // The text is read at tap time, so edits made since the dialog opened are
                // included.
                ViewModel.OnConnectCommand(txtServer.Text);
            }
            catch (System.Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #endregion
        //======================================================================
    }
}
