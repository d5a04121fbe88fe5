/*
 * View model for one year page, identified by its first day and carrying its end day, title and
 * month view models. The months array is set through SetProperty, and the header colour comes from
 * the shared theme controller.
 */
using BraneLin.Apps.Common.Drawing;
using static PrideTia.Apps.ViewModels.VMBase;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Themes;
using XCalendarApp.ViewModels.Views.ContentView;
using XCalendarApp.Model.Updates;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.ViewModels.Views.YearView;

public class YearVM : ContentViewPageBase
{
    /// <summary>
    /// Public field backing Months; writing it directly skips SetProperty.
    /// </summary>
    public YearViewMonthVM[] months;

    /// <summary>
    /// A year page is identified by its first day, which is what the page base reads as Date.
    /// </summary>
    public override AppDate Date => this.FirstDayOfYear;

    public AppDate FirstDayOfYear { get; set; }

    public AppDate EndDayOfYear { get; set; }

    public string Title { get; set; }

    public YearViewMonthVM[] Months
    {
        get => this.months;
        set => this.SetProperty(ref this.months, value);
    }

    /// <summary>
    /// Read from the theme controller on each access, so it follows the current theme.
    /// </summary>
    public static Color HeaderTextColor => ThemeController.Instance.GetHeaderTextXColor();
}
