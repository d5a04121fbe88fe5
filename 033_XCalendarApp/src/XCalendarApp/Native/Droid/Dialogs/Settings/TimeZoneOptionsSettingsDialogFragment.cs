using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Time zone options: whether the device time zone is used, and the default time zone, which
    /// a button shows and opens the time zone picker for.
    /// </summary>
    public class TimeZoneOptionsSettingsDialogFragment : DialogFragmentBase<TimeZoneOptionsSettingsDialogVM>
    {
        #region fields

        private Button? btnDefaultTimeZone;

        #endregion

        #region constructor

        public TimeZoneOptionsSettingsDialogFragment() : base(Resource.Layout.TimeZoneOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                // The current value is set before CheckedChange is subscribed, so the initial
                // state is not written back to the view model.
                Switch useDeviceTimeZoneSwitch = layout.FindViewById<Switch>(Resource.Id.tzosSwtUseDeviceTimeZone)!;
                useDeviceTimeZoneSwitch.Checked = ViewModel.UseDeviceTimeZone;
                useDeviceTimeZoneSwitch.CheckedChange += UseDeviceTimeZoneSwitch_CheckedChange;

                btnDefaultTimeZone = layout.FindViewById<Button>(Resource.Id.tzosBtnDefaultTimeZone)!;
                btnDefaultTimeZone.Text = ViewModel.DefaultTimeZone.Title;
                btnDefaultTimeZone.Click += BtnDefaultTimeZone_Click;

                ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion

        #region events

        /// <summary>
        /// The time zone picker sets the default time zone through the view model; the button
        /// shows the new one.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                if (e.PropertyName == nameof(TimeZoneOptionsSettingsDialogVM.DefaultTimeZone))
                {
                    btnDefaultTimeZone!.Text = ViewModel.DefaultTimeZone.Title;
                }
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void UseDeviceTimeZoneSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.UseDeviceTimeZone = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnDefaultTimeZone_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSelectDefaultTimeZoneCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
