using System;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Time zone options: whether the device time zone is used, and the default time zone, which
    /// a button shows and opens the time zone picker for.
    /// </summary>
    public class TimeZoneOptionsSettingsDialogFragment : DialogFragmentBase<TimeZoneOptionsSettingsDialogVM>
    {
        #region constructor

        public TimeZoneOptionsSettingsDialogFragment() : base(Resource.Layout.TimeZoneOptionsSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// The time zone picker sets the default time zone through the view model; the button
        /// shows the new one.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                layout.BindSwitch(Resource.Id.tzosSwtUseDeviceTimeZone, ViewModel.UseDeviceTimeZone, isChecked => ViewModel.UseDeviceTimeZone = isChecked);

                Button btnDefaultTimeZone = layout.BindButton(Resource.Id.tzosBtnDefaultTimeZone, ViewModel.OnSelectDefaultTimeZoneCommand);
                btnDefaultTimeZone.Text = ViewModel.DefaultTimeZone.Title;

                ViewModel.WhenPropertyChanged(nameof(TimeZoneOptionsSettingsDialogVM.DefaultTimeZone), () => btnDefaultTimeZone.Text = ViewModel.DefaultTimeZone.Title);
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
