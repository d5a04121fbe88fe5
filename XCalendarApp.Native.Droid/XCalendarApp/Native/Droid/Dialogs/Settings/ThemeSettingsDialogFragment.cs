/*
 * Binds the controls of the ThemeSettingsDialog layout to properties of ThemeSettingsDialogVM
 * inside OnCreateView. Each Bind call gets a control id, the choices where there are any, the
 * current value and a lambda that writes a new choice back. Six of the returned controls are kept
 * and then subscribed to their matching property names, so changes that start in the view model
 * reach them as well.
 */
using System;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.ViewModels.Dialogs.Settings;

namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
    /// <summary>
    /// Theming screen: a button to the theme picker, the application theme, the colour palette,
    /// the black/white text colours, the background, chrome and signal colours and the day lines.
    /// Every control writes its change straight into the view model; picking a theme changes
    /// several values at once, so the controls follow the view model's change notifications.
    /// </summary>
    public class ThemeSettingsDialogFragment : DialogFragmentBase<ThemeSettingsDialogVM>
    {
        #region constructor

        /// <summary>
        /// The layout resource passed here holds the controls whose ids OnCreateView binds.
        /// </summary>
        public ThemeSettingsDialogFragment() : base(Resource.Layout.ThemeSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        /// <summary>
        /// A theme from the picker sets the text colours, the background and the chrome values
        /// together; the controls showing them follow the view model.
        /// </summary>
        public override void OnCreateView()
        {
            try
            {
                layout.BindButton(Resource.Id.tsBtnSelectTheme, ViewModel.OnSelectThemeCommand);
                // Neither this spinner nor the palette spinner below is kept, so a later change to
                // ApplicationTheme or ColorPalette in the view model does not move them.
                layout.BindSettingsStringSpinner(Resource.Id.tsStsApplicationTheme, ViewModel.ApplicationThemes, ViewModel.ApplicationTheme, item => ViewModel.ApplicationTheme = item);
                layout.BindSettingsStringSpinner(Resource.Id.tsStsColorPalette, ViewModel.ColorPalettes, ViewModel.ColorPalette, item => ViewModel.ColorPalette = item);
                // The three text colour spinners share the DarkLightColors list and differ only in
                // the property they show and write.
                SettingsStringSpinner headerTextColorSpinner = layout.BindSettingsStringSpinner(Resource.Id.tsStsHeaderTextColor, ViewModel.DarkLightColors, ViewModel.HeaderTextColor, item => ViewModel.HeaderTextColor = item);
                SettingsStringSpinner chromeTextColorSpinner = layout.BindSettingsStringSpinner(Resource.Id.tsStsChromeTextColor, ViewModel.DarkLightColors, ViewModel.ChromeTextColor, item => ViewModel.ChromeTextColor = item);
                SettingsStringSpinner appointmentTextColorSpinner = layout.BindSettingsStringSpinner(Resource.Id.tsStsAppointmentTextColor, ViewModel.DarkLightColors, ViewModel.AppointmentTextColor, item => ViewModel.AppointmentTextColor = item);
                // Both colour pickers offer ThemeColorsList; the returned controls are kept for
                // the change handlers below.
                ButtonColorPicker backgroundColorPicker = layout.BindButtonColorPicker(Resource.Id.tsBcpBackgroundColor, ViewModel.ThemeColorsList, ViewModel.BackgroundColor, color => ViewModel.BackgroundColor = color);
                ButtonColorPicker chromeBackgroundColorPicker = layout.BindButtonColorPicker(Resource.Id.tsBcpChromeBackgroundColor, ViewModel.ThemeColorsList, ViewModel.ChromeBackgroundColor, color => ViewModel.ChromeBackgroundColor = color);
                Switch chromeBackgroundColorTransparantSwitch = layout.BindSwitch(Resource.Id.tsSwtChromeBackgroundColorTransparant, ViewModel.ChromeBackgroundColorTransparant, isChecked => ViewModel.ChromeBackgroundColorTransparant = isChecked);
                // The signal colour picker and the day-lines switch follow only the user; no
                // handler below updates them from the view model.
                layout.BindButtonColorPicker(Resource.Id.tsBcpSignalColor, ViewModel.ThemeColorsList, ViewModel.SignalColor, color => ViewModel.SignalColor = color);
                layout.BindSwitch(Resource.Id.tsSwtShowDayLines, ViewModel.ShowDayLines, isChecked => ViewModel.ShowDayLines = isChecked);

                // These handlers use the locals above, so they must come after the bindings; each
                // one copies the view model's current value back into its control.
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.HeaderTextColor), () => headerTextColorSpinner.SetSelectedItem(ViewModel.HeaderTextColor));
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.ChromeTextColor), () => chromeTextColorSpinner.SetSelectedItem(ViewModel.ChromeTextColor));
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.AppointmentTextColor), () => appointmentTextColorSpinner.SetSelectedItem(ViewModel.AppointmentTextColor));
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.BackgroundColor), () => backgroundColorPicker.SelectedColor = ViewModel.BackgroundColor);
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.ChromeBackgroundColor), () => chromeBackgroundColorPicker.SelectedColor = ViewModel.ChromeBackgroundColor);
                ViewModel.WhenPropertyChanged(nameof(ThemeSettingsDialogVM.ChromeBackgroundColorTransparant), () => chromeBackgroundColorTransparantSwitch.Checked = ViewModel.ChromeBackgroundColorTransparant);
            }
            catch (Exception cex)
            {
                // A failure in any binding is reported as fatal, and the bindings and handlers
                // after it are not set up.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
