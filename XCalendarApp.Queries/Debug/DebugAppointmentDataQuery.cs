/*
 * Requests a debug text reply for one item, identified by a UniqueModelID set once at
 * construction.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Debug;

public class DebugAppointmentDataQuery : IRequest<string>
{
  public UniqueModelID UniqueModelId { get; }

  public DebugAppointmentDataQuery(UniqueModelID uniqueModelId)
  {
    UniqueModelId = uniqueModelId;
  }
}
