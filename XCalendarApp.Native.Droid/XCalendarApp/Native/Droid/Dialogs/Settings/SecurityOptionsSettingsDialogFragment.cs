/*
 * Shows two security switches, HTTPS only and certificate validation; each is seeded from the view
 * model and written back to it on every toggle.
 */
using System;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    public class SecurityOptionsSettingsDialogFragment : DialogFragmentBase<SecurityOptionsSettingsDialogVM>
    {
        public SecurityOptionsSettingsDialogFragment(SecurityOptionsSettingsDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_Setttings_Security, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                Switch chk_HttpsOnly = layout.FindViewById<Switch>(Resource.Id.chkHttpsOnly);
                // The initial value is set before the handler is attached, so seeding does not
                // write back to the view model.
                chk_HttpsOnly.Checked = ViewModel.HttpsOnly;
                chk_HttpsOnly.CheckedChange += ChkHttpsOnly_CheckedChange;

                Switch chk_ValidateCertificates = layout.FindViewById<Switch>(Resource.Id.chkValidateCertificates);
                chk_ValidateCertificates.Checked = ViewModel.ValidateCertificates;
                chk_ValidateCertificates.CheckedChange += ChkValidateCertificates_CheckedChange;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ChkHttpsOnly_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                // There is no confirmation step, so the view model property changes as soon as the
                // switch flips.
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
                ViewModel.ValidateCertificates = e.IsChecked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
