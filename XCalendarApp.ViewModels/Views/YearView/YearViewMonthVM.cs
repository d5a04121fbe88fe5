/*
 * Holds one month of the year view: a title, its first day, a header description, a grid of week
 * rows, and its items in CalendarItems, assigned through SetProperty. Selecting the month
 * navigates to the month view. GetCurrentMonth finds today's cell in the grid.
 */
using System.Collections.Generic;
using BraneLin.Apps.Common.Drawing;
using PrideTia.Apps.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;

namespace XCalendarApp.ViewModels.Views.YearView;

public class YearViewMonthVM : BindableBase
{
    private List<YearViewCalendarItemVM> calendarItems = new ();

    public string Title { get; set; }

    public AppDate FirstDayOfMonth { get; set; }

    public WeekHeaderDescription WeekHeaderDescription { get; set; }

    public YearViewWeekVM[] Weeks { get; set; }

    public bool CurrentMonth { get; set; }

    public List<YearViewCalendarItemVM> CalendarItems
    {
        get => this.calendarItems;
        set => this.SetProperty(ref this.calendarItems, value);
    }

    public void OnMonthSelectedCommand()
    {
        MainVM.Instance.NavigateToView(ContentViewType.Month, this.FirstDayOfMonth);
    }

    /// <summary>
    /// Scans rows, then columns, and returns the first cell whose date equals today, or null when
    /// none does. A cell holding a date from a neighbouring month also matches, because only
    /// GetDayText filters by month.
    /// </summary>
    public (int Week, int Day)? GetCurrentMonth()
    {
        AppDate today = AppDate.Today;
        for (int week = 0; week < this.Weeks.Length; ++week)
        {
            for (int day = 0; day < this.Weeks[week].Day.Length; ++day)
            {
                if (this.Weeks[week].Day[day] == today)
                {
                    return (week, day);
                }
            }
        }

        return null;
    }

    /// <summary>
    /// Static theme colours, read from ThemeController on every get and shared by all months.
    /// </summary>
    public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();

    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public static Color SignalColor => ThemeController.Instance.SignalColor;
}
