/*
 * Builds a dialog that offers five fixed widget color themes and reports the one the user picks.
 * The constructor gives the same onSelect callback to every theme entry. Each entry's
 * OnSelectCommand passes the entry itself back through that callback, so the caller decides what
 * to store. Display colors are not stored; WidgetSettings.Instance computes them from the entry's
 * text color, background color and opacity whenever they are read.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Widgets;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs;
using NeoSmart.Unicode;
using System;
using System.Collections.Generic;
using System.Text;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class SelectWidgetThemeDialogVM : DialogVMBase
    {
        public SelectWidgetThemeDialogVM(Action<WidgetThemeVM> onSelect)
        {
            Title = Localizer.GetString("SelectWidgetTheme");
            Themes = new List<WidgetThemeVM>()
            {
                new WidgetThemeVM()
                {
                    // Every entry shares the one callback. The five differ only in text color,
                    // background color and background opacity (128, 32, 0, 128, 255).
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.Black,
                    BackgroundOpacity = 128
                },
                new WidgetThemeVM()
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 32
                },
                new WidgetThemeVM()
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.White,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 0
                },
                new WidgetThemeVM()
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.Black,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 128
                },
                new WidgetThemeVM()
                {
                    OnSelect = onSelect,
                    TextColor = WidgetColorBlackWhite.Black,
                    BackgroundColor = WidgetColorBlackWhite.White,
                    BackgroundOpacity = 255
                },

            };
        }

        public List<WidgetThemeVM> Themes { get; set; }

        public class WidgetThemeVM
        {
            public Action<WidgetThemeVM> OnSelect;

            public WidgetColorBlackWhite TextColor { get; set; }
            public WidgetColorBlackWhite BackgroundColor { get; set; }
            public byte BackgroundOpacity { get; set; }

            /// <summary>
            /// Recomputed on every read, so the preview follows whatever mapping
            /// WidgetSettings.Instance applies at that moment.
            /// </summary>
            public Color TextXColor => WidgetSettings.Instance.GetTextXColor(TextColor);
            public Color BackgroundXColor => WidgetSettings.Instance.GetBackgroundXColor(BackgroundColor, BackgroundOpacity);

            public void OnSelectCommand()
            {
                // With no callback set, the selection is ignored.
                OnSelect?.Invoke(this);
            }

            /// <summary>
            /// Static, so every theme preview shows the same header: today's date from AppDateTime,
            /// formatted as full weekday, day number and full month name.
            /// </summary>
            public static string HeaderTextString => AppDateTime.Today.ToString("dddd d MMMM");
        }
    }
}
