/*
 * Day view item that also records which row it takes in the all-day strip.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Views.DayView;

namespace XCalendarApp.ViewModels.Views.DayView;

public class DayViewCalendarItemVM : DayCalendarItemBase
{
    public int RowIndexWholeDayGrid { get; set; }
}
