/*
 * Builds the widget theme picker as five preset pairs of text and background colour, each with a
 * background opacity byte. Each WidgetThemeVM resolves its colours through WidgetSettings.Instance
 * on every read. Selecting an entry hands the entry back to the caller's callback, and nothing
 * else happens in this class, so the dialog stays open unless the callback closes it.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Widgets;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class SelectWidgetThemeDialogVM : DialogVMBase
    {
        public SelectWidgetThemeDialogVM(System.Action<WidgetThemeVM> onSelect)
        {
            Title = Localizer.GetString("SelectWidgetTheme");

            // The presets are white text on black at 128, white text on white at 32 and at 0, and
            // black text on white at 128 and at 255.
            Themes = new System.Collections.Generic.List<WidgetThemeVM>
            {
                new WidgetThemeVM
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.Black,
                    BackgroundOpacity = 128,
                },
                
                new WidgetThemeVM
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 32,
                },
                
                new WidgetThemeVM
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 0,
                },
                
                new WidgetThemeVM
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.Black,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 128,
                },
                
                new WidgetThemeVM
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.Black,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 255,
                },
            };
        }

        public System.Collections.Generic.List<WidgetThemeVM> Themes { get; set; }

        public class WidgetThemeVM
        {
            public System.Action<WidgetThemeVM> OnSelect;

            public WidgetColorBlackWhite TextColor { get; set; }
            public WidgetColorBlackWhite BackgroundColor { get; set; }
            /// <summary>
            /// Any value from 0 to 255 fits. It is passed unchanged, together with BackgroundColor,
            /// to GetBackgroundXColor.
            /// </summary>
            public byte BackgroundOpacity { get; set; }

            /// <summary>
            /// Both values are worked out on each read from the shared WidgetSettings instance
            /// rather than stored.
            /// </summary>
            public XColor TextXColor => XCalendarApp.Native.ViewModels.Widgets.WidgetSettings.Instance.GetTextXColor(TextColor);
            public XColor BackgroundXColor => XCalendarApp.Native.ViewModels.Widgets.WidgetSettings.Instance.GetBackgroundXColor(BackgroundColor, BackgroundOpacity);

            public void OnSelectCommand()
            {
                // Passes this instance, so the callback receives the text colour, the background
                // colour and the opacity together.
                OnSelect?.Invoke(this);
            }

            /// <summary>
            /// Sample widget header: full weekday, day of month and full month name of today's app
            /// date, formatted with the current culture.
            /// </summary>
            public static string HeaderTextString => XCalendarApp.Common.Timezones.AppDateTime.Today.ToString("dddd d MMMM");
        }
    }
}
