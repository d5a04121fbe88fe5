/*
 * Shows debug settings. The logging and debugging switches are seeded from the view model and
 * write each change straight back to it. Culture and time zone are shown read-only as subtitles,
 * and the log file button runs the view model's view-logfile command. Each handler passes
 * exceptions to the global exception handler.
 */
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Controls;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using Button = Android.Widget.Button;
using Switch = Android.Widget.Switch;
using System;

namespace XCalendarApp.Native.Droid.Dialogs.Debug
{
    public class DebugSettingsDialogFragment : DialogFragmentBase<DebugSettingsDialogVM>
    {
        public DebugSettingsDialogFragment(DebugSettingsDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_Settings_Debug, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                // Ids come from Dialog_Settings_Debug; a missing id makes FindViewById return
                // null, and the first use then throws into the catch below.
                Button btn_ViewLogfile = layout.FindViewById<Button>(Resource.Id.btnViewLogfile);
                Button btn_ViewTestColors = layout.FindViewById<Button>(Resource.Id.btnViewTestColors);
                TitleBlock ttb_Culture = layout.FindViewById<TitleBlock>(Resource.Id.ttb_Culture);
                TitleBlock ttb_Timezone = layout.FindViewById<TitleBlock>(Resource.Id.ttb_Timezone);

                btn_ViewLogfile.Click += BtnViewLogfile_Click;

                Switch chk_Logging = layout.FindViewById<Switch>(Resource.Id.chk_Logging);
                // Checked is set before CheckedChange is subscribed, so seeding the initial value
                // does not write back to the view model.
                chk_Logging.Checked = ViewModel.LoggingOn;
                chk_Logging.CheckedChange += ChkLogging_CheckedChange;

                Switch chk_Debugging = layout.FindViewById<Switch>(Resource.Id.chk_Debugging);
                chk_Debugging.Checked = ViewModel.DebugOn;
                chk_Debugging.CheckedChange += ChkDebug_CheckedChange;

                // Culture and TimeZone are read once here, and this fragment does not refresh the
                // subtitles if they change later.
                ttb_Culture.SubTitle = ViewModel.Culture;
                ttb_Timezone.SubTitle = ViewModel.TimeZone;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ChkLogging_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                // Each toggle assigns the view model property at once, with no separate save or
                // cancel step in this dialog.
                ViewModel.LoggingOn = e.IsChecked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void ChkDebug_CheckedChange(object sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.DebugOn = e.IsChecked;
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnViewLogfile_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnViewLogfileCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void BtnViewTestColors_Click(object sender, EventArgs e)
        {
            try
            {
                ViewModel.OnTestColorsCommand();
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
