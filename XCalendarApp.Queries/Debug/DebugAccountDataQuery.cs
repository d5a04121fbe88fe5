/*
 * Requests a debug text reply for the account with the given ID.
 */
using BraneLin.Apps.Common.Mediator;

namespace XCalendarApp.Queries.Debug;

public class DebugAccountDataQuery : IRequest<string>
{
  public Guid AccountId { get; }

  public DebugAccountDataQuery(Guid accountId)
  {
    AccountId = accountId;
  }
}
