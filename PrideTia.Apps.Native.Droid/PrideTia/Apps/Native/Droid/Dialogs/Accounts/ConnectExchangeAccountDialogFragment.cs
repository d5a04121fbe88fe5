/*
 * Hosts the Exchange account connection dialog, wiring five text inputs, a connect button, a help
 * button and a status line to its view model. OnCreateView finds the views, subscribes to change
 * notifications from the view model and from its AccountSecurityInfo, then copies the current
 * values in. After that the status line follows StatusText, and every AccountSecurityInfo change
 * rewrites all inputs and their visibility. The connect button hands the raw box texts back to the
 * view model.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using System.ComponentModel;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts;

public class ConnectExchangeAccountDialogFragment : DialogFragmentBase<ConnectExchangeAccountDialogVM>
{
    private EditText txtEMailAddress;
    private EditText txtServer;
    private EditText txtDomain;
    private EditText txtUserName;
    private EditText txtPassword;
    private Button btnConnect;
    private Button btnHelp;
    private TextView txtStatus;

    public ConnectExchangeAccountDialogFragment()
        : base(Resource.Layout.DialogConnectExchangeAccount, true, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            base.layout.SetAccountInfo(ViewModel.AccountInfo);

            txtEMailAddress = layout.FindViewById<EditText>(Resource.Id.txtEmailAddress);
            txtServer = layout.FindViewById<EditText>(Resource.Id.txtServer);
            txtDomain = layout.FindViewById<EditText>(Resource.Id.txtDomain);
            txtUserName = layout.FindViewById<EditText>(Resource.Id.txtUserName);
            txtPassword = layout.FindViewById<EditText>(Resource.Id.txtPassword);

            btnHelp = layout.FindViewById<Button>(Resource.Id.btnHelp);
            btnConnect = layout.FindViewById<Button>(Resource.Id.btnConnect);
            txtStatus = layout.FindViewById<TextView>(Resource.Id.txtStatus);

            btnHelp.Click += BtnHelp_Click;
            btnConnect.Click += BtnConnect_Click;

            // Subscribing happens before the first copy, so later model changes reach the views
            // while the current values are pushed once by hand.
            SetDataBindings();
            BindAccountSecurityInfo();
            txtStatus.Text = ViewModel.StatusText;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BindAccountSecurityInfo()
    {
        // All five boxes are overwritten from the model on every call, which replaces any text the
        // user has not yet sent.
        this.txtEMailAddress.Text = ViewModel.AccountSecurityInfo.EMailAdress;
        this.txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
        this.txtDomain.Text = ViewModel.AccountSecurityInfo.Domain;
        this.txtUserName.Text = ViewModel.AccountSecurityInfo.UserName;
        this.txtPassword.Text = ViewModel.AccountSecurityInfo.Password;

        // With AutoDiscover on, the server, domain and user name boxes are hidden, leaving only
        // e-mail address and password visible. With it off, all five boxes are shown.
        ViewStates vs = ViewModel.AccountSecurityInfo.AutoDiscover ? ViewStates.Gone : ViewStates.Visible;
        this.txtServer.Visibility = vs;
        this.txtDomain.Visibility = vs;
        this.txtUserName.Visibility = vs;
    }

    private void SetDataBindings()
    {
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        ViewModel.AccountSecurityInfo.PropertyChanged += AccountSecurityInfo_PropertyChanged;
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        try
        {
            // Only StatusText is mirrored, and other view model properties are ignored here.
            if (e.PropertyName == nameof(ViewModel.StatusText))
            {
                txtStatus.Text = ViewModel.StatusText;
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void AccountSecurityInfo_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        try
        {
            BindAccountSecurityInfo();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BtnConnect_Click(object? sender, EventArgs e)
    {
        try
        {
            // Arguments go in the order e-mail, server, domain, user name, password. Hidden boxes
            // still contribute their current text.
            ViewModel.OnConnectCommand(txtEMailAddress.Text, txtServer.Text, txtDomain.Text, txtUserName.Text, txtPassword.Text);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BtnHelp_Click(object? sender, EventArgs e)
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

    public override void OnDestroyView()
    {
        try
        {
            // This only wraps the base teardown in the fatal error handling.
            base.OnDestroyView();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
