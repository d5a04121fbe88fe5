/*
 * Month-view item bar with its place in a week row: start day, span in days and stacking row.
 */
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.MonthView;

public class MonthWeekCalendarItemVM : CalendarItemBase, IWeekCalendarItemLocation
{
    public short StartDay { get; set; }

    public short NumberOfDays { get; set; }

    public short Row { get; set; }
}
