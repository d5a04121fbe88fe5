/*
 * Settings dialog with two switches, one for HTTPS-only and one for certificate validation. Each
 * switch is loaded from the view model when the view is created and writes back to the view model
 * on every toggle. It relies on DialogFragmentBase to inflate the layout and to call
 * OnCreateView().
 */
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs.Settings;
using System;

namespace PrideTia.Apps.Native.Droid.Dialogs.Settings;

public class SecurityOptionsSettingsDialogFragment : DialogFragmentBase<SecurityOptionsSettingsDialogVM>
{
    public SecurityOptionsSettingsDialogFragment()
        : base(Resource.Layout.DialogSecurityOptionsSettings, true)
    {

    }

    public override void OnCreateView()
    {
        try
        {
            var switchHttpsOnly = layout.FindViewById<Switch>(Resource.Id.chkHttpsOnly);
            // Checked is set before the handler is attached, so loading the initial value does not
            // write back to the view model.
            switchHttpsOnly.Checked = ViewModel.HttpsOnly;

            switchHttpsOnly.CheckedChange += ChkHttpsOnly_CheckedChange;

            var switchValidateCertificates = layout.FindViewById<Switch>(Resource.Id.chkValidateCertificates);
            switchValidateCertificates.Checked = ViewModel.ValidateCertificates;

            // The same order applies here: the value is loaded first and the listener is attached
            // second.
            switchValidateCertificates.CheckedChange += ChkValidateCertificates_CheckedChange;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }

    private void ChkHttpsOnly_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            // Later changes to ViewModel.HttpsOnly are not pushed back to the switch; only a
            // toggle updates the view model.
            ViewModel.HttpsOnly = e.IsChecked;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void ChkValidateCertificates_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
    {
        try
        {
            // Toggling only sets the view model property, and any effect of that change belongs to
            // the view model.
            ViewModel.ValidateCertificates = e.IsChecked;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
