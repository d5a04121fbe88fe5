/*
 * A week-list day entry that adds a preformatted time text.
 */
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.WeekView2
{
    public class WeekDayCalendarItemVM : CalendarItemBase
    {
        public string Time { get; set; }
    }
}
