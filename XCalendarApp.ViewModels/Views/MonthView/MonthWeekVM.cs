/*
 * One week row of the month grid: its first date, week number, the month it belongs to, seven day
 * cells and the week's positioned items. The theme and settings values are static and read on each
 * access.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.Common.Settings;
using BraneLin.Apps.Common.Drawing;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthWeekVM
{
    public MonthWeekVM()
    {
        // All seven day cells exist from construction; MonthsVM.BuildWeek fills them by index
        // rather than replacing them.
        this.Days = new MonthWeekDayVM[7];
        for (int i = 0; i < 7; i++)
        {
            this.Days[i] = new MonthWeekDayVM();
        }
    }

    public AppDate FirstDayOfWeek { get; set; }

    public MonthWeekCalendarItemsVM CalendarItems { get; set; } = new MonthWeekCalendarItemsVM();

    public string WeekNumber { get; set; }

    /// <summary>
    /// Number of the displayed month, not of the week's own dates; day cells compare against it to
    /// set IsDayInMonth.
    /// </summary>
    public int MonthNumber { get; set; }

    public MonthWeekDayVM[] Days { get; set; }

    public void OnWeekSelectedCommand()
    {
            MainVM.Instance.NavigateToView(ContentViewType.Week, FirstDayOfWeek);
    }

    public override string ToString()
    {
        return FirstDayOfWeek.ToString();
    }

    public static Color ChromeTextColor => ThemeController.Instance.GetChromeTextColor();

    public static Color ChromeGrayTextColor => ThemeController.Instance.GetDisabledChromeTextColor();

    public static Color ChromeTransparentBackgroundColor => ThemeController.Instance.ChromeTransparentBackgroundColor;

    public static Color ChromeSignalBackgroundColor => ThemeController.Instance.ChromeSignalBackgroundColor;

    public static bool ShowDayLines => ThemeController.Instance.ShowDayLines;

    public static bool ShowDayPopup => ApplicationSettings.Instance.ShowMonthDayPopup;
}
