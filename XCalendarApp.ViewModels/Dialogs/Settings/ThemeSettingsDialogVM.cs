/*
 * Backs a theming settings dialog whose properties hold no state of their own; they read and write
 * the shared ThemeController and ApplicationSettings singletons. Enum settings are shown through
 * small wrapper lists whose ToString gives localized text, and each getter maps the stored enum
 * back to the matching wrapper. The setters act only when the value differs, then raise a change
 * notification, and most then rebuild the main views through ResetContentView; some also apply the
 * platform theme or refresh scheduling. Picking a preset in the select-theme dialog sets several
 * properties at once with rebuilding suppressed, then rebuilds once.
 */
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Colors;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Themes;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common.Settings;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class ThemeSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// The ApplicationTheme getter searches this list, so a stored theme type that is not
        /// listed here makes that getter return null.
        /// </summary>
        public List<ApplicationThemeVM> ApplicationThemes =
        [
            new () {Value = ApplicationThemeType.Dark},
            new () {Value = ApplicationThemeType.Light},
            new () {Value = ApplicationThemeType.System},
        ];

        /// <summary>
        /// Shared by the header, chrome and appointment text color properties. OnSelected uses
        /// Single on it, so a preset's text color must match exactly one entry here or Single
        /// throws.
        /// </summary>
        public List<DarkLightColorVM> DarkLightColors =
        [
            new () {Value = ColorBlackWhite.Black},
            new () {Value = ColorBlackWhite.White},
        ];

        public List<ColorPaletteVM> ColorPalettes =
        [
            new () { Value = ColorPaletteType.Classic },
            new () { Value = ColorPaletteType.Modern },
        ];

        /// <summary>
        /// Gates ResetContentView. It is false only while OnSelected assigns a preset, so each
        /// setter's rebuild is skipped during that batch.
        /// </summary>
        private bool resetContentViewEnabled = true;

        public ThemeSettingsDialogVM()
        {
            Title = Localizer.GetString("Theming");
        }

        /// <summary>
        /// Passes OnSelected as the callback that the selection dialog invokes with the chosen
        /// preset.
        /// </summary>
        public void OnSelectThemeCommand()
        {
            Show(new SelectThemeDialogVM(OnSelected));
        }

        /// <summary>
        /// Without the flag, this batch would call MainVM.Instance.ResetViews up to four times:
        /// from HeaderTextColor, ChromeTextColor, ChromeBackgroundColorTransparant and
        /// ChromeBackgroundColor. The finally restores the flag even if a Single lookup throws. In
        /// that case the exception leaves the method before CloseDialog, so the dialog stays open
        /// and no rebuild runs.
        /// </summary>
        internal void OnSelected(SelectThemeDialogBase.ThemeVM theme)
        {
            try
            {
                // Disable ResetContentView process while switching color themes
                resetContentViewEnabled = false;

                // The BackgroundImage and BackgroundColor setters never call ResetContentView, so
                // these assignments would not trigger a rebuild even without the flag.
                BackgroundImage = theme.BackgroundPicture;
                HeaderTextColor = DarkLightColors.Single(c => c.Value == theme.HeaderText);
                ChromeTextColor = DarkLightColors.Single(c => c.Value == theme.ChromeText);
                BackgroundColor = theme.BackgroundColor;
                ChromeBackgroundColorTransparant = theme.ChromeBackgroundColorTransparant;
                ChromeBackgroundColor = theme.ChromeBackgroundColor;
            }
            finally
            {
                resetContentViewEnabled = true;
            }

            // The single rebuild runs after the finally has set the flag back to true, so it is
            // not suppressed.
            CloseDialog();

            // Do it once
            ResetContentView();
        }

        /// <summary>
        /// ToString looks up the localized text keyed by the enum name. For example, Dark becomes
        /// Localizer.GetString("Dark"). The two wrapper classes below follow the same pattern.
        /// </summary>
        public class ApplicationThemeVM
        {
            public ApplicationThemeType Value { get; set; }

            public override string ToString()
            {
                return Localizer.GetString(Value.ToString());
            }
        }

        public class DarkLightColorVM
        {
            public ColorBlackWhite Value { get; set; }

            public override string ToString()
            {
                return Localizer.GetString(Value.ToString());
            }
        }

        public class ColorPaletteVM
        {
            public ColorPaletteType Value { get; set; }

            public override string ToString()
            {
                return Localizer.GetString(Value.ToString());
            }
        }

        /// <summary>
        /// Unlike most setters here, this one only stores the value and raises the notification,
        /// with no view rebuild.
        /// </summary>
        public BackgroundPictureType BackgroundImage
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundPictureType;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundPictureType)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundPictureType = value;
                    OnPropertyChanged(nameof(BackgroundImage));
                }
            }
        }

        /// <summary>
        /// The getter returns null when the stored type has no wrapper. The setter reads
        /// value.Value, so assigning null throws. A change is stored and announced, then applied
        /// through the IApplicationThemes service rather than by rebuilding the views.
        /// </summary>
        public ApplicationThemeVM ApplicationTheme
        {
            get => ApplicationThemes.FirstOrDefault(c => c.Value == XCalendarApp.ViewModels.Themes.ThemeController.Instance.ApplicationThemeType);
            set
            {
                if (value.Value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.ApplicationThemeType)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.ApplicationThemeType = value.Value;
                    OnPropertyChanged(nameof(ApplicationTheme));
                    XDependencyService.Get<IApplicationThemes>().SetTheme(value.Value);
                }
            }
        }

        public DarkLightColorVM HeaderTextColor
        {
            get => DarkLightColors.FirstOrDefault(c => c.Value == XCalendarApp.ViewModels.Themes.ThemeController.Instance.HeaderTextColor);
            set
            {
                if (value.Value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.HeaderTextColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.HeaderTextColor = value.Value;
                    OnPropertyChanged(nameof(HeaderTextColor));
                    ResetContentView();
                }
            }
        }

        /// <summary>
        /// Besides rebuilding the views, a change calls UpdateSchedulingNoWait on the
        /// ScheduleManager service. OnSelected never sets this property, so a preset leaves the
        /// appointment text color as it is.
        /// </summary>
        public DarkLightColorVM AppointmentTextColor
        {
            get => DarkLightColors.FirstOrDefault(c => c.Value == XCalendarApp.ViewModels.Themes.ThemeController.Instance.AppointmentTextColor);
            set
            {
                if (value.Value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.AppointmentTextColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.AppointmentTextColor = value.Value;
                    OnPropertyChanged(nameof(AppointmentTextColor));
                    ResetContentView();
                    XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
                }
            }
        }

        /// <summary>
        /// Stored in ApplicationSettings rather than ThemeController. Like AppointmentTextColor, a
        /// change also calls UpdateSchedulingNoWait.
        /// </summary>
        public ColorPaletteVM ColorPalette
        {
            get => ColorPalettes.FirstOrDefault(c => c.Value == XCalendarApp.Common.Settings.ApplicationSettings.Instance.ColorPalette);
            set
            {
                if (value.Value != XCalendarApp.Common.Settings.ApplicationSettings.Instance.ColorPalette)
                {
                    XCalendarApp.Common.Settings.ApplicationSettings.Instance.ColorPalette = value.Value;
                    OnPropertyChanged(nameof(ColorPalette));
                    ResetContentView();
                    XDependencyService.Get<ScheduleManager>().UpdateSchedulingNoWait();
                }
            }
        }

        public DarkLightColorVM ChromeTextColor
        {
            get => DarkLightColors.FirstOrDefault(c => c.Value == XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeTextColor);
            set
            {
                if (value.Value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeTextColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeTextColor = value.Value;
                    OnPropertyChanged(nameof(ChromeTextColor));
                    ResetContentView();
                }
            }
        }

        /// <summary>
        /// Compares Color values with != and, like BackgroundImage, does not rebuild the views on
        /// change.
        /// </summary>
        public Color BackgroundColor
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundColor;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.BackgroundColor = value;
                    OnPropertyChanged(nameof(BackgroundColor));
                }
            }
        }

        public bool ChromeBackgroundColorTransparant
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColorTransparant;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColorTransparant)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColorTransparant = value;
                    OnPropertyChanged(nameof(ChromeBackgroundColorTransparant));
                    ResetContentView();
                }
            }
        }

        public Color ChromeBackgroundColor
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColor;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.ChromeBackgroundColor = value;
                    OnPropertyChanged(nameof(ChromeBackgroundColor));
                    ResetContentView();
                }
            }
        }

        /// <summary>
        /// SignalColor and ShowDayLines follow the same pattern: store on change, notify, then
        /// rebuild.
        /// </summary>
        public Color SignalColor
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.SignalColor;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.SignalColor)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.SignalColor = value;
                    OnPropertyChanged(nameof(SignalColor));
                    ResetContentView();
                }
            }
        }

        public bool ShowDayLines
        {
            get => XCalendarApp.ViewModels.Themes.ThemeController.Instance.ShowDayLines;
            set
            {
                if (value != XCalendarApp.ViewModels.Themes.ThemeController.Instance.ShowDayLines)
                {
                    XCalendarApp.ViewModels.Themes.ThemeController.Instance.ShowDayLines = value;
                    OnPropertyChanged(nameof(ShowDayLines));
                    ResetContentView();
                }
            }
        }

        /// <summary>
        /// Builds a new list on every read, wrapping each color from
        /// ThemeColors.GetSortedColorsByHue in a fresh ColorVM, so two reads never return the same
        /// instances.
        /// </summary>
        public List<ColorVM> ThemeColorsList => ThemeColors.GetSortedColorsByHue().Select(c => new ColorVM {Value = c}).ToList();

        /// <summary>
        /// Every rebuild request goes through this method. It does nothing while
        /// resetContentViewEnabled is false.
        /// </summary>
        private void ResetContentView()
        {
            if (resetContentViewEnabled)
            {
                MainVM.Instance.ResetViews();
            }
        }

    }
}
