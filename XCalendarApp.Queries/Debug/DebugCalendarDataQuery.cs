using BraneLin.Apps.Common.Mediator;

namespace XCalendarApp.Queries.Debug;

/// <summary>
/// The reply is a string of debug data for dallalin.
/// </summary>
public class DebugCalendarDataQuery : IRequest<string>
{
  public Guid CalendarId { get; }

  public DebugCalendarDataQuery(Guid calendarId)
  {
    CalendarId = calendarId;
  }
}
