using XCalendarApp.ViewModels.Common;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Views.DayView;

/// <summary>
/// Represents a calendar item in the day view.
/// Provides relative time-based location properties (Left, Width, Top)
/// used for layout calculations.
/// </summary>
public class DayCalendarItemBase: CalendarItemBase, IDayCalendarItemLocation
{
    /// <summary>
    /// Duration of the item.
    /// </summary>
    public TimeSpan Duration => AppEndDateTime - AppStartDateTime;

    /// <summary>
    /// Relative width (0.0–1.0).
    /// </summary>
    public double RelativeWidth { get; set; }

    /// <summary>
    /// Relative left position (0.0–1.0).
    /// </summary>
    public double RelativeLocationX { get; set; }

    /// <summary>
    /// Relative height (0.0–1.0), based on item duration divided by 1440 minutes (24h).
    /// </summary>
    public double RelativeHeight => Duration.TotalMinutes / 1440;

    /// <summary>
    /// Relative top position (0.0–1.0), based on start time of day.
    /// (e.g. 09:00 → 540 / 1440 = 0.375).
    /// </summary>
    public double RelativeLocationY => (AppStartDateTime.Hour * 60 + AppStartDateTime.Minute) / 1440.0;

}
