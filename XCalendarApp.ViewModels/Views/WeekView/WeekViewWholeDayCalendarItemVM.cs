/*
 * Holds one all-day item for the week view's top strip, with its start day, day count and row.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Views.WeekView;

public class WeekViewWholeDayCalendarItemVM : CalendarItemBase, IWeekCalendarItemLocation
{
    public short StartDay { get; set; }

    public short NumberOfDays { get; set; }

    public short Row { get; set; }
}
