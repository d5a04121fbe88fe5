using System;
using System.ComponentModel;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.Drawing;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Dialogs;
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
        #region fields

        private SettingsStringSpinner? headerTextColorSpinner;
        private SettingsStringSpinner? chromeTextColorSpinner;
        private SettingsStringSpinner? appointmentTextColorSpinner;
        private ButtonColorPicker? backgroundColorPicker;
        private ButtonColorPicker? chromeBackgroundColorPicker;
        private Switch? chromeBackgroundColorTransparantSwitch;

        #endregion

        #region constructor

        public ThemeSettingsDialogFragment() : base(Resource.Layout.ThemeSettingsDialog, true, false)
        {
        }

        #endregion

        #region methods

        public override void OnCreateView()
        {
            try
            {
                Button btnSelectTheme = layout.FindViewById<Button>(Resource.Id.tsBtnSelectTheme)!;
                btnSelectTheme.Click += BtnSelectTheme_Click;

                SettingsStringSpinner applicationThemeSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.tsStsApplicationTheme)!;
                applicationThemeSpinner.SetItems(ViewModel.ApplicationThemes, ViewModel.ApplicationTheme);
                applicationThemeSpinner.SelectedItemChanged += ApplicationThemeSpinner_SelectedItemChanged;

                SettingsStringSpinner colorPaletteSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.tsStsColorPalette)!;
                colorPaletteSpinner.SetItems(ViewModel.ColorPalettes, ViewModel.ColorPalette);
                colorPaletteSpinner.SelectedItemChanged += ColorPaletteSpinner_SelectedItemChanged;

                headerTextColorSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.tsStsHeaderTextColor)!;
                headerTextColorSpinner.SetItems(ViewModel.DarkLightColors, ViewModel.HeaderTextColor);
                headerTextColorSpinner.SelectedItemChanged += HeaderTextColorSpinner_SelectedItemChanged;

                chromeTextColorSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.tsStsChromeTextColor)!;
                chromeTextColorSpinner.SetItems(ViewModel.DarkLightColors, ViewModel.ChromeTextColor);
                chromeTextColorSpinner.SelectedItemChanged += ChromeTextColorSpinner_SelectedItemChanged;

                appointmentTextColorSpinner = layout.FindViewById<SettingsStringSpinner>(Resource.Id.tsStsAppointmentTextColor)!;
                appointmentTextColorSpinner.SetItems(ViewModel.DarkLightColors, ViewModel.AppointmentTextColor);
                appointmentTextColorSpinner.SelectedItemChanged += AppointmentTextColorSpinner_SelectedItemChanged;

                backgroundColorPicker = layout.FindViewById<ButtonColorPicker>(Resource.Id.tsBcpBackgroundColor)!;
                backgroundColorPicker.AllColors = ViewModel.ThemeColorsList;
                backgroundColorPicker.SelectedColor = ViewModel.BackgroundColor;
                backgroundColorPicker.NewColorSelected += BackgroundColorPicker_NewColorSelected;

                chromeBackgroundColorPicker = layout.FindViewById<ButtonColorPicker>(Resource.Id.tsBcpChromeBackgroundColor)!;
                chromeBackgroundColorPicker.AllColors = ViewModel.ThemeColorsList;
                chromeBackgroundColorPicker.SelectedColor = ViewModel.ChromeBackgroundColor;
                chromeBackgroundColorPicker.NewColorSelected += ChromeBackgroundColorPicker_NewColorSelected;

                // The current values are set before the handlers are attached, so they are not
                // written back to the view model.
                chromeBackgroundColorTransparantSwitch = layout.FindViewById<Switch>(Resource.Id.tsSwtChromeBackgroundColorTransparant)!;
                chromeBackgroundColorTransparantSwitch.Checked = ViewModel.ChromeBackgroundColorTransparant;
                chromeBackgroundColorTransparantSwitch.CheckedChange += ChromeBackgroundColorTransparantSwitch_CheckedChange;

                ButtonColorPicker signalColorPicker = layout.FindViewById<ButtonColorPicker>(Resource.Id.tsBcpSignalColor)!;
                signalColorPicker.AllColors = ViewModel.ThemeColorsList;
                signalColorPicker.SelectedColor = ViewModel.SignalColor;
                signalColorPicker.NewColorSelected += SignalColorPicker_NewColorSelected;

                Switch showDayLinesSwitch = layout.FindViewById<Switch>(Resource.Id.tsSwtShowDayLines)!;
                showDayLinesSwitch.Checked = ViewModel.ShowDayLines;
                showDayLinesSwitch.CheckedChange += ShowDayLinesSwitch_CheckedChange;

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
        /// A theme from the picker sets the text colours, the background and the chrome values
        /// together; the controls showing them are brought up to date here.
        /// </summary>
        private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
        {
            try
            {
                switch (e.PropertyName)
                {
                    case nameof(ThemeSettingsDialogVM.HeaderTextColor):
                        headerTextColorSpinner!.SetSelectedItem(ViewModel.HeaderTextColor);
                        break;
                    case nameof(ThemeSettingsDialogVM.ChromeTextColor):
                        chromeTextColorSpinner!.SetSelectedItem(ViewModel.ChromeTextColor);
                        break;
                    case nameof(ThemeSettingsDialogVM.AppointmentTextColor):
                        appointmentTextColorSpinner!.SetSelectedItem(ViewModel.AppointmentTextColor);
                        break;
                    case nameof(ThemeSettingsDialogVM.BackgroundColor):
                        backgroundColorPicker!.SelectedColor = ViewModel.BackgroundColor;
                        break;
                    case nameof(ThemeSettingsDialogVM.ChromeBackgroundColor):
                        chromeBackgroundColorPicker!.SelectedColor = ViewModel.ChromeBackgroundColor;
                        break;
                    case nameof(ThemeSettingsDialogVM.ChromeBackgroundColorTransparant):
                        chromeBackgroundColorTransparantSwitch!.Checked = ViewModel.ChromeBackgroundColorTransparant;
                        break;
                }
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void BtnSelectTheme_Click(object? sender, EventArgs e)
        {
            try
            {
                ViewModel.OnSelectThemeCommand();
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ApplicationThemeSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.ApplicationTheme = (ThemeSettingsDialogVM.ApplicationThemeVM)obj;
        }

        private void ColorPaletteSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.ColorPalette = (ThemeSettingsDialogVM.ColorPaletteVM)obj;
        }

        private void HeaderTextColorSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.HeaderTextColor = (ThemeSettingsDialogVM.DarkLightColorVM)obj;
        }

        private void ChromeTextColorSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.ChromeTextColor = (ThemeSettingsDialogVM.DarkLightColorVM)obj;
        }

        private void AppointmentTextColorSpinner_SelectedItemChanged(object obj)
        {
            ViewModel.AppointmentTextColor = (ThemeSettingsDialogVM.DarkLightColorVM)obj;
        }

        private void BackgroundColorPicker_NewColorSelected(Color color)
        {
            try
            {
                ViewModel.BackgroundColor = color;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ChromeBackgroundColorPicker_NewColorSelected(Color color)
        {
            try
            {
                ViewModel.ChromeBackgroundColor = color;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void SignalColorPicker_NewColorSelected(Color color)
        {
            try
            {
                ViewModel.SignalColor = color;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ChromeBackgroundColorTransparantSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.ChromeBackgroundColorTransparant = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        private void ShowDayLinesSwitch_CheckedChange(object? sender, CompoundButton.CheckedChangeEventArgs e)
        {
            try
            {
                ViewModel.ShowDayLines = e.IsChecked;
            }
            catch (Exception cex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(cex);
            }
        }

        #endregion
    }
}
