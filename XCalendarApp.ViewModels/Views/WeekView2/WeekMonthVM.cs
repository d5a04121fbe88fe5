/*
 * Holds one month for the WeekView2 layout: a title, its first day, a header description, and week
 * rows that each carry seven day texts and colours. Selecting the month navigates to the month
 * view at FirstDayOfMonth.
 */
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using BraneLin.Apps.Common.Drawing;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.WeekView2;

public class WeekMonthVM: BindableBase
{
    public string Title { get; set; }

    public AppDate FirstDayOfMonth { get; set; }
    public WeekHeaderDescription WeekHeaderDescription { get; set; }
    public WeekMonthWeekVM[] Weeks { get; set; }

    public void OnMonthSelectedCommand()
    {
        MainVM.Instance.NavigateToView(ContentViewType.Month, this.FirstDayOfMonth);
    }

    public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();
    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public class WeekMonthWeekVM
    {
        public AppDate FirstDayOfWeek { get; set; }

        public string WeekNumber { get; set; }

        /// <summary>
        /// Fixed at seven entries, one for each weekday column, indexed 0 to 6 like DayColor.
        /// </summary>
        public string[] Day = new string[7];
        public Color[] DayColor = new Color[7];

        /// <summary>
        /// A single shared instance, so every row that uses it sees the same Day and DayColor
        /// arrays.
        /// </summary>
        public static readonly WeekMonthWeekVM EmptyWeek = new WeekMonthWeekVM();
    }
}
