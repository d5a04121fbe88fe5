using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Colors;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Main;
using XCalendarApp.Native.ViewModels.Themes;

namespace XCalendarApp.Native.ViewModels.Views.WeekView2
{
    /// <summary>
    /// Mini month overview shown next to a week: title, weekday header and a fixed set of weeks.
    /// </summary>
    public class WeekMonthVM : BindableBase
    {
        public string Title { get; set; }
        public AppDate FirstDayOfMonth { get; set; }
        public WeekHeaderDescription WeekHeaderDescription { get; set; }
        /// <summary>
        /// Always six entries when built by WeeksVM; missing weeks are padded with EmptyWeek.
        /// </summary>
        public WeekMonthWeekVM[] Weeks { get; set; }
        
        /// <summary>
        /// Custom command that fires when the month is selected. This command allows the user to open the Month view from 
        /// the current calendar modules to provide more month based details. 
        /// 
        /// There are no default calls made in this command.
        /// </summary>
        public void OnMonthSelectedCommand()
        {
            // Opens the Month view at the first day of this month.
            MainVM.Instance.NavigateToView(ContentViewType.Month, FirstDayOfMonth);
        }

        /// <summary>
        /// Custom command that is used to set the text color for the chrome display elements. 
        /// </summary>
        public static new XColor ChromeTextColor => ThemeController.Instance.GetChromeTextColor();
        public static new XColor ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;
        
        /// <summary>
        /// One row of the mini month: day numbers and their colors for seven days.
        /// </summary>
        public class WeekMonthWeekVM
        {
            public AppDate FirstDayOfWeek { get; set; }
            public string WeekNumber { get; set; }
            /// <summary>
            /// Index 0 is the first day of the week from the settings, not always Sunday.
            /// </summary>
            public string[] Day = new string[7];
            public XColor[] DayColor = new XColor[7];

            /// <summary>
            /// One shared instance used as padding for every short month, so it must not be
            /// changed.
            /// </summary>
            public static readonly WeekMonthWeekVM EmptyWeek = new WeekMonthWeekVM(); 
        }
    }
}
