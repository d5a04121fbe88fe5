/*
 * Row of the day popup's list: a calendar item with a combined time-and-location line and flags
 * marking the first and last rows.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;

public class MonthDayCalendarItemVM : CalendarItemBase
{
    public string TimeAndLocation { get; set; }

    public bool First { get; set; }

    public bool Last { get; set; }
}
