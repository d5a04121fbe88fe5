/*
 * Data carriers for task accounts and task items built from the task app's events. Due dates and
 * times stay as strings until they are mapped to appointments.
 */
using BraneLin.Apps.Common.Timezones;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.TaskAppProvider.Dto;

/// <summary>
/// One task account, shown as dallalin.
/// </summary>
public class CalendarDto
{
    public string? CalendarId { get; set; }
    public string? CalendarName { get; set; }
}

public class EventDto
{
    public string? Id { get; set; }
    public string? CalendarId { get; set; }
    public string? Title { get; set; }
    public bool IsCompleted { get; set; }
    public string? EndDate { get; set; }
     // yyyy-MM-dd
    public string? EndTime { get; set; } // HH:mm:ss

}
