using BraneLin.Apps.Common.Mediator;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries.Invites;

/// <summary>
/// Request with no parameters; the reply is only a count.
/// </summary>
public class InvitesUnansweredCountQuery : IRequest<int>;
