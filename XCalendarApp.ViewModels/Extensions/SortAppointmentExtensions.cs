using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.ViewModels.Common;

namespace XCalendarApp.ViewModels.Extensions;

/// <summary>
/// Provides extension methods for sorting calendar appointments.
/// </summary>
internal static class SortAppointmentExtensions
{
    /// <summary>
    /// Sorts the specified calendar items (`IWeekCalendarItemLocation`) in a
    /// manner which is useful for calendar presentation.
    /// </summary>
    /// <param name="items">The calendar items to sort.</param>
    /// <returns>
    /// A sorted sequence of calendar items (`IWeekCalendarItemLocation`).
    /// </returns>
    public static IEnumerable<XCalendarApp.ViewModels.Common.IWeekCalendarItemLocation>
        SortAppointments(
            this IEnumerable<XCalendarApp.ViewModels.Common.IWeekCalendarItemLocation>
                items)
    {
        // Date-only to-dos sort by a moved key so they land at their day's end; ties fall to
        // earlier start, then longer entries first (later end), then ID so equal items keep a
        // stable order.
        items = items
            .OrderBy(a =>
                SortStartDate(a.CalendarItemType, a.AppStartDateTime))
            .ThenBy(a => a.AppStartDateTime)
            .ThenByDescending(a => a.AppEndDateTime)
            .ThenBy(a => a.UniqueModelID.ID);

        return items;
    }

    /// <summary>
    /// Sorts the specified calendar items (`ICalendarItem`) in a
    /// manner which is useful for calendar presentation.
    /// </summary>
    /// <param name="items">The calendar items to sort.</param>
    /// <returns>
    /// A sorted sequence of calendar items (`ICalendarItem`).
    /// </returns>
    public static IEnumerable<XCalendarApp.Model.Data.ICalendarItem> SortAppointments(
        this IEnumerable<XCalendarApp.Model.Data.ICalendarItem> items)
    {
        // Same ordering as the other overload, so both item kinds list alike.
        items = items
            .OrderBy(a =>
                SortStartDate(a.CalendarItemType, a.AppStartDateTime))
            .ThenBy(a => a.AppStartDateTime)
            .ThenByDescending(a => a.AppEndDateTime)
            .ThenBy(a => a.UniqueModelID.ID);

        return items;
    }

    /// <summary>
    /// A to-do whose start is exactly midnight counts as date-only; its key becomes the day's last
    /// second. Example: 03-10 00:00 sorts as 03-10 23:59:59, after items that day but before the
    /// next day. Other items keep their start.
    /// </summary>
    private static XCalendarApp.Common.Timezones.DateTimes.AppDateTime SortStartDate(
        XCalendarApp.Model.Data.CalendarItemType calendarItemType,
        XCalendarApp.Common.Timezones.DateTimes.AppDateTime startDateTime)
    {
        if ((calendarItemType == XCalendarApp.Model.Data.CalendarItemType.Task) &&
            (startDateTime.Date == startDateTime))
            return startDateTime.AddDays(1).AddSeconds(-1);

        return startDateTime;
    }
}
