/*
 * A day-view item's time span with its horizontal position and width held as relative values.
 */
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Native.ViewModels.DayView
{
    public interface IDayCalendarItemLocation
    {
        AppDateTime AppStartDateTime { get; }
        AppDateTime AppEndDateTime { get; set; }

        double RelativeWidth { get; set; }
        double RelativeLocationX { get; set; }
    }
}
