/*
 * Page for one month of the month view, holding its first day, the week rows, the visible date
 * span and header settings, all filled in by MonthsVM.CreatePage.
 */
using NeoSmart.Unicode;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Extensions;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;
using Color = BraneLin.Apps.Common.Drawing.Color;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthVM : ContentViewPageBase
{
    /// <summary>
    /// The paging base class sees the month's first day as this page's date.
    /// </summary>
    public override AppDate Date => FirstDayOfMonth;

    public AppDate FirstDayOfMonth { get; set; }

    /// <summary>
    /// First shown day of the grid, the start of the first week row; together with
    /// LastDayOfMonthLastWeek it gives the span that MonthsVM.IsUpdated tests.
    /// </summary>
    public AppDate FirstDayOfMonthFirstWeek { get; set; }

    /// <summary>
    /// Day after the grid's last shown day.
    /// </summary>
    public AppDate LastDayOfMonthLastWeek { get; set; }

    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();

    public static bool ShowWeekNumbers => ApplicationSettings.Instance.ShowWeekNumbers;

    public WeekHeaderDescription WeekHeaderDescription { get; set; }

    public MonthWeekVM[] Weeks { get; set; }

    public string MonthName { get; set; }

    public void OnTitleClickCommand()
    {
        MainVM.Instance.NavigateToView(ContentViewType.Year);
    }
}
