/*
 * Builds the shared list of selectable app theme previews for theme picker dialogs. The
 * constructor reads the current system theme and the OS type once, then creates ThemeVM entries
 * that all share the caller's onSelect callback. Each ThemeVM stores black/white text choices and
 * colours, and turns those text choices into XColor values through
 * ThemeController.MakeDarkLightColor whenever they are read. Picking an entry passes the entry
 * itself back to the callback. Its static strings give sample header and chrome text based on
 * today's app date.
 */
using XCalendarApp.Common.ApplicationThemes;
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Platform;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Widgets;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public abstract class SelectThemeDialogBase : DialogVMBase
    {
        /// <summary>
        /// Abstract, so a concrete dialog such as SelectThemeDialogVM supplies the instance. All of
        /// the theme setup happens here in the base constructor.
        /// </summary>
        public SelectThemeDialogBase(System.Action<ThemeVM> onSelect)
        {
            Title = Localizer.GetString("SelectTheme");
            var systemTheme = XDependencyService.Get<IXApplicationThemes>().GetCurrentSystemTheme();
            var platform = XDependencyService.Get<IXDeviceInfo>().GetOSType();

            // Plain light theme. Its background is WhiteSmoke on every OS except Android, where it
            // is Gainsboro.
            var theme1 = new ThemeVM
            {
                OnSelect = onSelect,
                BackgroundPicture = BackgroundPictureType.None,
                HeaderText = ThemeColorBlackWhite.Black,
                ChromeText = ThemeColorBlackWhite.Black,
                BackgroundColor = platform != OSType.Android ? XColors.WhiteSmoke : XColors.Gainsboro,
                ChromeBackgroundColorTransparant = false,
                ChromeBackgroundColor = XColors.White
            };
            // Plain dark theme, with white header and chrome text on the dark theme colours.
            var theme2 = new ThemeVM
            {
                OnSelect = onSelect,
                BackgroundPicture = BackgroundPictureType.None,
                HeaderText = ThemeColorBlackWhite.White,
                ChromeText = ThemeColorBlackWhite.White,
                BackgroundColor = XColors.DarkThemeBlackSecondary,
                ChromeBackgroundColorTransparant = false,
                ChromeBackgroundColor = XColors.DarkThemeBlack
            };

            // The first two slots hold the two plain themes, with the one matching the system
            // theme first. A Dark system theme gives theme2, theme1; any other value gives theme1,
            // theme2. After them come a solid DodgerBlue theme and then the background-picture
            // themes. Every picture theme sets transparent chrome while still giving a chrome
            // colour.
            Themes = new System.Collections.Generic.List<ThemeVM>
            {
                systemTheme == ApplicationThemeType.Dark
                ? theme2
                : theme1,

                systemTheme == ApplicationThemeType.Dark
                ? theme1
                : theme2,
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.None,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.DodgerBlue,
                    ChromeBackgroundColorTransparant = false,
                    ChromeBackgroundColor = XColors.White
                },
                
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.CherryBlossom,
                    HeaderText = ThemeColorBlackWhite.Black,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.WhiteSmoke
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Water,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.LightGray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Surfer,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.White
                },

                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Frog,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.LightGray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Dandelions,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.LightGray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Impala,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.Cornsilk
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Autumn,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.LightGray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Glitter,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.White,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.DarkGray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Clock,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.White,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.Gray
                },
                new ThemeVM
                {
                    OnSelect = onSelect,
                    BackgroundPicture = BackgroundPictureType.Bridge,
                    HeaderText = ThemeColorBlackWhite.White,
                    ChromeText = ThemeColorBlackWhite.Black,
                    BackgroundColor = XColors.White,
                    ChromeBackgroundColorTransparant = true,
                    ChromeBackgroundColor = XColors.White
                },
            };
        }

        /// <summary>
        /// The list is built once in the constructor. Because it has a public setter, it can be
        /// replaced afterwards.
        /// </summary>
        public System.Collections.Generic.List<ThemeVM> Themes { get; set; }

        /// <summary>
        /// Describes one theme preview. It keeps the enum text choices internal and exposes their
        /// resolved XColor values to bindings.
        /// </summary>
        public class ThemeVM
        {
            /// <summary>
            /// Public field, filled in by the dialog constructor. When it is null, OnSelectCommand
            /// does nothing.
            /// </summary>
            public System.Action<ThemeVM> OnSelect;

            public BackgroundPictureType BackgroundPicture { get; set; }
            internal ThemeColorBlackWhite HeaderText { get; set; }
            internal ThemeColorBlackWhite ChromeText { get; set; }

            /// <summary>
            /// Worked out anew on each read, so a change to HeaderText or ChromeText shows up in
            /// these values straight away.
            /// </summary>
            public XColor HeaderTextColor => XCalendarApp.Native.ViewModels.Themes.ThemeController.MakeDarkLightColor(HeaderText);
            public XColor ChromeTextColor => XCalendarApp.Native.ViewModels.Themes.ThemeController.MakeDarkLightColor(ChromeText);
            public XColor BackgroundColor { get; set; }
            /// <summary>
            /// The plain and blue themes set this to false, and every picture theme sets it to
            /// true.
            /// </summary>
            public bool ChromeBackgroundColorTransparant { get; set; }
            public XColor ChromeBackgroundColor { get; set; }

            public void OnSelectCommand()
            {
                // Passes this instance, so the callback receives every colour and picture setting.
                // The dialog is not closed here.
                OnSelect?.Invoke(this);
            }

            /// <summary>
            /// Uses the full weekday name and the day of the month without a leading zero,
            /// formatted with the current culture. It is static, so every preview shows the same
            /// text.
            /// </summary>
            public static string HeaderTextString => XCalendarApp.Common.Timezones.AppDateTime.Today.ToString("dddd d");

            /// <summary>
            /// Gives the full month name of today's app date.
            /// </summary>
            public static string ChromeText1String => XCalendarApp.Common.Timezones.AppDateTime.Today.ToString("MMMM");
            /// <summary>
            /// These fixed numbers act as sample chrome labels in the preview and do not depend on
            /// the date.
            /// </summary>
            public static string ChromeText2String => "7";
            public static string ChromeText3String => "8";
            public static string ChromeText4String => "9";
        }
    }
}
