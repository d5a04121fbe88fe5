/*
 * Backs the theme settings dialog. Each property reads and writes the ThemeController singleton,
 * or ApplicationSettings for the color palette, and changes it only when the value differs. It
 * then raises PropertyChanged, and most setters ask MainVM to rebuild its views. The choice lists
 * wrap enum values with localized labels, and the getters map the current setting back to one of
 * those wrapper instances. Picking a predefined theme opens SelectThemeDialogVM, which calls back
 * into OnSelected. That method applies several properties with view resets suspended by a flag,
 * then does a single reset after closing the dialog.
 */
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.ApplicationThemes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.ApplicationControl;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class ThemeSettingsDialogVM : DialogVMBase
    {
        /// <summary>
        /// Reset content view
        /// </summary>
        private bool resetContentViewEnabled = true;

        public ThemeSettingsDialogVM()
            : base()
        {
            this.Title = Localizer.GetString("Theming");
        }

        // application theme

        public class ApplicationThemeVM
        {
            public ApplicationThemeType Value { get; set; }

            /// <summary>
            /// Uses the enum member name as the localization key; for example, Dark is shown as
            /// Localizer.GetString("Dark").
            /// </summary>
            public override string ToString()
            {
                return Localizer.GetString(this.Value.ToString());
            }
        }

        /// <summary>
        /// A public field, not a property, so each dialog instance owns its list. The
        /// ApplicationTheme getter returns entries from it, so the selected item is reference-equal
        /// to a list item.
        /// </summary>
        public List<ApplicationThemeVM> ApplicationThemes = new List<ApplicationThemeVM>()
        {
            new ApplicationThemeVM(){ Value = ApplicationThemeType.Automatic },
            new ApplicationThemeVM(){ Value = ApplicationThemeType.Dark },
            new ApplicationThemeVM(){ Value = ApplicationThemeType.Light },
        };

        // dark light color

        public class DarkLightColorVM
        {
            public ThemeColorBlackWhite Value { get; set; }

            public override string ToString()
            {
                return Localizer.GetString(this.Value.ToString());
            }
        }

        /// <summary>
        /// Only White and Black. The theme text colors passed to OnSelected must be one of these
        /// for its Single calls to succeed. The getters return null when the stored value matches
        /// neither.
        /// </summary>
        public List<DarkLightColorVM> DarkLightColors = new List<DarkLightColorVM>()
        {
            new DarkLightColorVM(){ Value = ThemeColorBlackWhite.White },
            new DarkLightColorVM(){ Value = ThemeColorBlackWhite.Black },
        };

        public class ColorPaletteVM
        {
            public ColorPaletteType Value { get; set; }

            public override string ToString()
            {
                // Label is the localized enum member name, as in the other wrapper classes.
                return Localizer.GetString(this.Value.ToString());
            }
        }

        public List<ColorPaletteVM> ColorPalettes = new List<ColorPaletteVM>()
        {
            new ColorPaletteVM(){ Value = ColorPaletteType.PureThemed },
            new ColorPaletteVM(){ Value = ColorPaletteType.AgendaThemed },
        };

        // command

        public void OnSelectThemeCommand()
        {
            // Passes OnSelected as the callback; the child dialog decides when, or whether, to
            // call it.
            VMBase.Show(new SelectThemeDialogVM(this.OnSelected));
        }

        internal void OnSelected(SelectThemeDialogBase.ThemeVM theme)
        {
            try
            {
                // Clearing the flag makes each setter's ResetContentView call a no-op while
                // several properties change, so the views are not rebuilt once per changed
                // property.
                this.resetContentViewEnabled = false;

                this.BackgroundImage = theme.BackgroundPicture;
                // Single throws unless exactly one entry matches, so theme.HeaderText and
                // theme.ChromeText must be White or Black.
                this.HeaderTextColor = this.DarkLightColors.Single(c => c.Value == theme.HeaderText);
                this.ChromeTextColor = this.DarkLightColors.Single(c => c.Value == theme.ChromeText);
                this.BackgroundColor = theme.BackgroundColor;
                this.ChromeBackgroundColorTransparant = theme.ChromeBackgroundColorTransparant;
                this.ChromeBackgroundColor = theme.ChromeBackgroundColor;
            }
            finally
            {
                // The finally block restores the flag even if a setter throws. In that case the
                // exception propagates, and the dialog is neither closed nor reset.
                this.resetContentViewEnabled = true;
            }


            // The flag is back on by now, so the reset below really rebuilds the views, once,
            // after all the changes.
            this.CloseDialog();

            this.ResetContentView();
        }

        // properties

        public BackgroundPictureType BackgroundImage
        {
            get
            {
                return ThemeController.Instance.BackgroundPictureType;
            }
            set
            {
                // This setter and the BackgroundColor setter do not reset views themselves. When
                // they are changed through OnSelected, its trailing reset covers them.
                if (value != ThemeController.Instance.BackgroundPictureType)
                {
                    ThemeController.Instance.BackgroundPictureType = value;
                    this.OnPropertyChanged(nameof(this.BackgroundImage));
                }
            }
        }

        public ApplicationThemeVM ApplicationTheme
        {
            get
            {
                // Maps the stored enum back to a list entry; the result is null if the stored type
                // is not one of the three.
                return this.ApplicationThemes.FirstOrDefault(c => c.Value == ThemeController.Instance.ApplicationThemeType);
            }
            set
            {
                // Reads value.Value, so value must be non-null. Instead of resetting views, the
                // new theme is applied through the IXApplicationThemes service after it is stored.
                if (value.Value != ThemeController.Instance.ApplicationThemeType)
                {
                    ThemeController.Instance.ApplicationThemeType = value.Value;
                    this.OnPropertyChanged(nameof(this.ApplicationTheme));

                    // invoke change
                    XDependencyService.Get<IXApplicationThemes>().SetTheme(value.Value);
                }
            }
        }

        public DarkLightColorVM HeaderTextColor
        {
            get
            {
                return this.DarkLightColors.FirstOrDefault(c => c.Value == ThemeController.Instance.HeaderTextColor);
            }
            set
            {
                // Reset happens only on a real change; picking the current color does nothing.
                if (value.Value != ThemeController.Instance.HeaderTextColor)
                {
                    ThemeController.Instance.HeaderTextColor = value.Value;
                    this.OnPropertyChanged(nameof(this.HeaderTextColor));

                    this.ResetContentView();
                }
            }
        }

        public DarkLightColorVM AppointmentTextColor
        {
            get
            {
                return this.DarkLightColors.FirstOrDefault(c => c.Value == ThemeController.Instance.AppointmentTextColor);
            }
            set
            {
                if (value.Value != ThemeController.Instance.AppointmentTextColor)
                {
                    ThemeController.Instance.AppointmentTextColor = value.Value;
                    this.OnPropertyChanged(nameof(this.AppointmentTextColor));

                    // Appointment text color and color palette are the only settings here that
                    // also call UpdateSchedulingNoWait on the schedule manager, after the views
                    // are reset.
                    this.ResetContentView();

                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        public ColorPaletteVM ColorPalette
        {
            get
            {
                return this.ColorPalettes.FirstOrDefault(c => c.Value == ApplicationSettings.Instance.ColorPalette);
            }
            set
            {
                // Same change-only pattern, but the value lives in ApplicationSettings rather than
                // ThemeController.
                if (value.Value != ApplicationSettings.Instance.ColorPalette)
                {
                    ApplicationSettings.Instance.ColorPalette = value.Value;
                    this.OnPropertyChanged(nameof(this.ColorPalette));

                    this.ResetContentView();

                    CalendarApplication.Instance.ScheduleManager.UpdateSchedulingNoWait();
                }
            }
        }

        /// <summary>
        /// Chrome text
        /// </summary>
        public DarkLightColorVM ChromeTextColor
        {
            get
            {
                return this.DarkLightColors.FirstOrDefault(c => c.Value == ThemeController.Instance.ChromeTextColor);
            }
            set
            {
                // Set by OnSelected too; there the flag suppresses this reset until the end.
                if (value.Value != ThemeController.Instance.ChromeTextColor)
                {
                    ThemeController.Instance.ChromeTextColor = value.Value;
                    this.OnPropertyChanged(nameof(this.ChromeTextColor));

                    this.ResetContentView();
                }
            }
        }

        public XColor BackgroundColor
        {
            get
            {
                return ThemeController.Instance.BackgroundColor;
            }
            set
            {
                // Compared with the stored color by the XColor inequality operator; setting an
                // equal color raises nothing.
                if (value != ThemeController.Instance.BackgroundColor)
                {
                    ThemeController.Instance.BackgroundColor = value;
                    this.OnPropertyChanged(nameof(this.BackgroundColor));
                }
            }
        }

        /// <summary>
        /// Chrome background color
        /// </summary>
        public bool ChromeBackgroundColorTransparant
        {
            get
            {
                return ThemeController.Instance.ChromeBackgroundColorTransparant;
            }
            set
            {
                // OnSelected sets this before ChromeBackgroundColor, and with resets suspended
                // either change alone triggers no rebuild.
                if (value != ThemeController.Instance.ChromeBackgroundColorTransparant)
                {
                    ThemeController.Instance.ChromeBackgroundColorTransparant = value;
                    this.OnPropertyChanged(nameof(this.ChromeBackgroundColorTransparant));

                    this.ResetContentView();
                }
            }
        }
        /// <summary>
        /// Chrome background color
        /// </summary>
        public XColor ChromeBackgroundColor
        {
            get
            {
                return ThemeController.Instance.ChromeBackgroundColor;
            }
            set
            {
                if (value != ThemeController.Instance.ChromeBackgroundColor)
                {
                    ThemeController.Instance.ChromeBackgroundColor = value;
                    this.OnPropertyChanged(nameof(this.ChromeBackgroundColor));

                    this.ResetContentView();
                }
            }
        }

        public XColor SignalColor
        {
            get
            {
                return ThemeController.Instance.SignalColor;
            }
            set
            {
                // Not touched by OnSelected, so a change always rebuilds the views at once unless
                // a batch is running.
                if (value != ThemeController.Instance.SignalColor)
                {
                    ThemeController.Instance.SignalColor = value;
                    this.OnPropertyChanged(nameof(this.SignalColor));

                    this.ResetContentView();
                }
            }
        }

        /// <summary>
        /// Day lines
        /// </summary>
        public bool ShowDayLines
        {
            get
            {
                return ThemeController.Instance.ShowDayLines;
            }
            set
            {
                // Toggling day lines stores the flag and rebuilds the views.
                if (value != ThemeController.Instance.ShowDayLines)
                {
                    ThemeController.Instance.ShowDayLines = value;
                    this.OnPropertyChanged(nameof(this.ShowDayLines));

                    this.ResetContentView();
                }
            }
        }


        public List<ColorVM> ThemeColorsList
        {
            get
            {
                // Built fresh on every read from the hue-sorted colors, so two reads give
                // different ColorVM instances even for the same color.
                return ThemeColors.GetSortedColorsByHue().Select(c => new ColorVM() { Value = c }).ToList();
            }
        }

        private void ResetContentView()
        {
            // The guard lets OnSelected batch its changes; otherwise every call rebuilds all views
            // through MainVM.
            if (this.resetContentViewEnabled)
            {
                MainVM.Instance.ResetViews();
            }
        }
    }
}
