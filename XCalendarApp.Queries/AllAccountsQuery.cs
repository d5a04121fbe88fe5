using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Queries.Views;

// ReSharper disable once CheckNamespace
namespace XCalendarApp.Queries;

/// <summary>
/// Request with no parameters; the mediator answers it with one view entry per account.
/// </summary>
public class AllAccountsQuery : IRequest<List<AccountViewData>>;
