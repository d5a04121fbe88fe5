using XCalendarApp.Model.Data;

namespace XCalendarApp.ViewModels.Extensions;

/// <summary>
/// Provides extension methods for `ICalendarItem` objects.
/// </summary>
internal static class ICalendarItemExtensions
{
    /// <summary>
    /// Converts the specified `ICalendarItem` to a string representation,
    /// including the time range and location (if available), and separating
    /// them by a semicolon.
    /// </summary>
    /// <remarks>
    /// If the `ICalendarItem` spans the entire day, only the location is
    /// returned.
    /// </remarks>
    /// <param name="dataCalendarItem">The `ICalendarItem` to convert.</param>
    /// <param name="dayStartDateTime">The start time of the day.</param>
    /// <param name="dayEndDateTime">The end time of the day.</param>
    /// <returns>A string representation of the `ICalendarItem`.</returns>
    public static string ToTimeAndLocation(
        this XCalendarApp.Model.Data.ICalendarItem dataCalendarItem,
        XCalendarApp.Common.Timezones.DateTimes.AppDateTime dayStartDateTime,
        XCalendarApp.Common.Timezones.DateTimes.AppDateTime dayEndDateTime)
    {
        // Line breaks in the location become spaces so the text stays on one line; a null location
        // stays null.
        var locationStr = dataCalendarItem.Location?.Replace(
            Environment.NewLine, " ");

        // Only an exact 24-hour span counts as all-day, so 23 or 25 hours (e.g. a daylight-saving
        // day) still shows times; all-day returns just the location, possibly null.
        if ((dayEndDateTime - dayStartDateTime).TotalSeconds == 24 * 3600)
            return locationStr;

        // To-dos show a single time, their start.
        if (dataCalendarItem.CalendarItemType ==
            XCalendarApp.Model.Data.CalendarItemType.Task)
            return $"{dayStartDateTime.ToTimeFormatH()} {locationStr}";

        // Timed entries show a start-end range, then the location.
        return $"{dayStartDateTime.ToTimeFormatH()} - {
            dayEndDateTime.ToTimeFormatH()} {locationStr}";
    }
}
