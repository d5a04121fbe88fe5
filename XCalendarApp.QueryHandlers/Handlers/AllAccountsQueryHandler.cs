/*
 * Returns the AccountType and AccountId of every row in the Account table as AccountViewData
 * objects. It opens a connection for this one query and disposes of it before returning.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Queries;
using XCalendarApp.Queries.Views;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers;

internal class AllAccountsQueryHandler(CalendarDatabase database) : IRequestHandler<AllAccountsQuery, List<AccountViewData>>
{
    private readonly CalendarDatabase _database = database;

    public List<AccountViewData> Handle(AllAccountsQuery request)
    {
        using (var connection = new DbConnection(_database))
        {
            return connection.Query<AccountViewData>("SELECT AccountType, AccountId FROM Account");
        }
    }
}
