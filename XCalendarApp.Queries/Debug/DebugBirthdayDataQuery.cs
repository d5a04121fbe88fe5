/*
 * Same shape as the appointment debug request: a UniqueModelID in, a debug string out.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Debug;

public class DebugBirthdayDataQuery : IRequest<string>
{
  public UniqueModelID UniqueModelId { get; }

  public DebugBirthdayDataQuery(UniqueModelID uniqueModelId)
  {
    UniqueModelId = uniqueModelId;
  }
}
