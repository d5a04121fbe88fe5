/*
 * One entry in a day's popup list: its detail text plus flags set on the list's first and last
 * entries.
 */
using XCalendarApp.Native.ViewModels.Common;

namespace XCalendarApp.Native.ViewModels.Views.MonthView.MonthDayPopup
{
    public class MonthDayCalendarItemVM : CalendarItemBase
    {
        public string TimeAndLocation { get; set; }
        public bool First { get; set; }
        public bool Last { get; set; }
    }
}
