/*
 * Dialog that offers three week view layouts, each wrapped in a WeekViewTypeVM that shares the
 * caller's callback. Choosing a layout runs the callback and then saves the layout as the default
 * in WeekViewSettings. It then resets the main views and closes the dialog through Navigator. The
 * preview colours are static and read the current ThemeController state, so every entry shows the
 * active app theme.
 */
using XCalendarApp.Common.Colors;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Colors;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;
using XCalendarApp.Native.ViewModels.Views.WeekView.Settings;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
    public class SelectWeekViewTypeDialogVM : DialogVMBase
    {
        public System.Collections.Generic.List<WeekViewTypeVM> WeekViewTypes { get; set; }

        public SelectWeekViewTypeDialogVM(System.Action<WeekViewType> onSelect)
        {
            Title = Localizer.GetString("SelectWeekViewType");

            // The order of this list is the order in which the three layouts are offered.
            WeekViewTypes = new System.Collections.Generic.List<WeekViewTypeVM>
            {
                new WeekViewTypeVM
                {
                    WeekViewType = WeekViewType.ColumnsWithSubRows,
                    OnSelect = onSelect
                },
                new WeekViewTypeVM
                {
                    WeekViewType = WeekViewType.RowsWithSubColumns,
                    OnSelect = onSelect
                },
                new WeekViewTypeVM
                {
                    WeekViewType = WeekViewType.Columns8,
                    OnSelect = onSelect
                },
            };
        }

        public class WeekViewTypeVM : VMBase
        {
            public System.Action<WeekViewType> OnSelect;

            /// <summary>
            /// Static properties are read from ThemeController.Instance on each access, so the
            /// previews follow the current theme rather than a copy made when the dialog opened.
            /// </summary>
            public static XColor ChromeTextColor => XCalendarApp.Native.ViewModels.Themes.ThemeController.MakeDarkLightColor(ThemeController.Instance.ChromeTextColor);
            public static BackgroundPictureType BackgroundImage => ThemeController.Instance.BackgroundPictureType;
            public static XColor BackgroundColor => ThemeController.Instance.BackgroundColor;
            public static bool ChromeBackgroundColorTransparant => ThemeController.Instance.ChromeBackgroundColorTransparant;
            public static XColor ChromeBackgroundColor => ThemeController.Instance.ChromeBackgroundColor;
            public WeekViewType WeekViewType { get; set; }

            /// <summary>
            /// The callback runs before the default is saved, so it still sees the previous
            /// WeekViewSettings value. ResetViews comes after the save, so the rebuilt views pick
            /// up the new default.
            /// </summary>
            public void OnSelectCommand()
            {
                OnSelect?.Invoke(WeekViewType);
                WeekViewSettings.Instance.DefaultWeekViewType = WeekViewType;
                MainVM.Instance.ResetViews();
                Navigator.CloseDialog();
            }
        }
    }
}
