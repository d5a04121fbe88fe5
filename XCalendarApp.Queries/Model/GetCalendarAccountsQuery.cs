/*
 * Parameterless request whose reply is a list of ICalendarAccount objects.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;

namespace XCalendarApp.Queries.Model;

public class GetCalendarAccountsQuery : IRequest<List<ICalendarAccount>>;
