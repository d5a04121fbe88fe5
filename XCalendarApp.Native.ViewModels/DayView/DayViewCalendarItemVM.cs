/*
 * A day-view item that also records its row in the whole-day grid.
 */
using XCalendarApp.Native.ViewModels.Views.ContentView;

namespace XCalendarApp.Native.ViewModels.DayView
{
    public class DayViewCalendarItemVM : DayCalendarItemBase
    {
		public int RowIndexWholeDayGrid { get; set; }
    }
}
