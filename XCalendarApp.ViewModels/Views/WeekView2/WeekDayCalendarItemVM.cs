/*
 * Calendar item view model that adds a Time text field.
 */
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.WeekView2;

public class WeekDayCalendarItemVM : CalendarItemBase
{
    public string Time { get; set; }
}
