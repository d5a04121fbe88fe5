using XCalendarApp.Common.Timezones.DateTimes;

namespace XCalendarApp.ViewModels.Views.DayView;

/// <summary>
/// Horizontal placement of an item in the day view, as fractions of the column width.
/// </summary>
public interface IDayCalendarItemLocation
{
    AppDateTime AppStartDateTime { get; } // in min of gemiddelde resolutie is 1 min
    AppDateTime AppEndDateTime { get; set; }

    /// <summary>
    /// RelativeLocationX plus RelativeWidth should stay within the column.
    /// </summary>
    double RelativeWidth { get; set; }
    double RelativeLocationX { get; set; }
}
