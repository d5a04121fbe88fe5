/*
 * Hosts the CalDAV account connection dialog by finding the input views in the inflated layout,
 * filling them from the view model and sending user actions back to it. The binding runs both ways
 * by hand. Spinner, switch and button handlers write into the view model, while PropertyChanged
 * handlers on the view model and on its AccountSecurityInfo copy status, visibility and credential
 * values back to the views. OnCreateView must run before any handler, because every handler uses
 * the view fields it assigns. Handlers pass unexpected exceptions to the global fatal handler.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.UI.Droid.Util;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using System.ComponentModel;
using static PrideTia.Apps.ViewModels.Dialogs.Accounts.ConnectCaldavAccountDialogVM;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts;

public class ConnectCaldavAccountDialogFragment : DialogFragmentBase<ConnectCaldavAccountDialogVM>
{
    /// <summary>
    /// These view references are assigned in OnCreateView and used by every handler after that.
    /// </summary>
    private EditText txtUserName;
    private EditText txtPassword;
    private EditText txtServer;
    private Button btnConnect;
    private Button btnHelp;
    private Button btnAdvanced;
    private TextView txtStatus;
    private SettingsStringSpinner serverUrlTypeSpinner;
    private Switch chkWriteTimeZone;

    public ConnectCaldavAccountDialogFragment()
        : base(Resource.Layout.DialogConnectCaldavAccount, true, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            base.layout.SetAccountInfo(ViewModel.AccountInfo);

            txtUserName = layout.FindViewById<EditText>(Resource.Id.txtUserName);
            txtPassword = layout.FindViewById<EditText>(Resource.Id.txtPassword);
            txtServer = layout.FindViewById<EditText>(Resource.Id.txtServer);

            btnHelp = layout.FindViewById<Button>(Resource.Id.btnHelp);
            btnConnect = layout.FindViewById<Button>(Resource.Id.btnConnect);
            btnAdvanced = layout.FindViewById<Button>(Resource.Id.btnAdvanced);
            txtStatus = layout.FindViewById<TextView>(Resource.Id.txtStatus);

            // The server box is shown only when the view model asks for a URL, but
            // BtnConnect_Click still sends its text when it is hidden.
            txtServer.Visibility = ViewModel.AskServerUrl ? ViewStates.Visible : ViewStates.Gone;

            serverUrlTypeSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.serverUrlTypeSpinner);
            // The spinner is filled and its current item preselected before the change handler is
            // attached.
            serverUrlTypeSpinner.SetItems(ViewModel.ServerUrlTypes, ViewModel.SelectedServerUrlType);
            serverUrlTypeSpinner.SelectedItemChanged += ServerUrlTypeSpinner_SelectedItemChanged;

            chkWriteTimeZone = layout.FindViewById<Switch>(Resource.Id.chkWriteTimeZone);
            // The initial value is set before subscribing, so this assignment does not run
            // ChkWriteTimeZone_CheckedChange.
            chkWriteTimeZone.Checked = ViewModel.WriteTimeZones;
            chkWriteTimeZone.CheckedChange += ChkWriteTimeZone_CheckedChange;

            if (ViewModel.ShowPassword)
            {
                // The visible-password variation shows the password as plain text instead of
                // masking it.
                this.txtPassword.InputType = Android.Text.InputTypes.ClassText | Android.Text.InputTypes.TextVariationVisiblePassword;
            }
            // These initial visibilities mirror the view model, and ViewModel_PropertyChanged
            // keeps them in step later. ShowAdvancedFields drives the spinner and the switch
            // together.
            btnAdvanced.Visibility = ViewModel.ShowAdvancedButton.ToVisibility();
            serverUrlTypeSpinner.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
            chkWriteTimeZone.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();

            btnHelp.Click += BtnHelp_Click;
            btnConnect.Click += BtnConnect_Click;
            btnAdvanced.Click += BtnAdvanced_Click;

            // Subscribing first means any change the view model raises from here on reaches the
            // views. The current values are then pushed once by hand, because PropertyChanged
            // reports only later changes.
            SetDataBindings();
            BindAccountSecurityInfo();
            txtStatus.Text = ViewModel.StatusText;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void ServerUrlTypeSpinner_SelectedItemChanged(object obj)
    {
        // The spinner reports its item as object, and the cast throws if it is not a
        // ServerUrlTypeVM.
        var source = (ServerUrlTypeVM)obj;
        ViewModel.SelectedServerUrlType = source;
    }
    private void ChkWriteTimeZone_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            ViewModel.WriteTimeZones = e.IsChecked;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BindAccountSecurityInfo()
    {
        // All three boxes are rewritten from the model on every call, so any AccountSecurityInfo
        // change replaces whatever the user has typed into them.
        this.txtUserName.Text = ViewModel.AccountSecurityInfo.UserName;
        this.txtPassword.Text = ViewModel.AccountSecurityInfo.Password;
        this.txtServer.Text = ViewModel.AccountSecurityInfo.ServerUrl;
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
            // Only these three properties are mirrored, and any other property name is ignored.
            switch (e.PropertyName)
            {
                case nameof(ViewModel.StatusText):
                    txtStatus.Text = ViewModel.StatusText;
                    break;
                case nameof(ViewModel.ShowAdvancedButton):
                    btnAdvanced.Visibility = ViewModel.ShowAdvancedButton.ToVisibility();
                    break;
                case nameof(ViewModel.ShowAdvancedFields):
                    serverUrlTypeSpinner.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
                    chkWriteTimeZone.Visibility = ViewModel.ShowAdvancedFields.ToVisibility();
                    break;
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
            // All fields are refreshed whichever property changed.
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
            MainActivity.HideKeyboard();
            
            // The text of all three boxes is read at click time, in the order user name, password,
            // server.
            ViewModel.OnConnectCommand(txtUserName.Text, txtPassword.Text, txtServer.Text);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void BtnAdvanced_Click(object? sender, EventArgs e)
    {
        try
        {
            // Any change this makes to ShowAdvancedButton or ShowAdvancedFields reaches the views
            // only through ViewModel_PropertyChanged.
            ViewModel.OnShowAdvancedCommand();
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
}
