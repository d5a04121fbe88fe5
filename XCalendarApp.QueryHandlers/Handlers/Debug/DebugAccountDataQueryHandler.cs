/*
 * Loads one AccountEntity by its primary key, request.AccountId. It returns the entity's account
 * type and provider email as a single diagnostic string.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Queries.Debug;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers.Debug;

internal class DebugAccountDataQueryHandler(CalendarDatabase database) : IRequestHandler<DebugAccountDataQuery, string>
{
    private readonly Database _database = database;

    public string Handle(DebugAccountDataQuery request)
    {
        using (var connection = new DbConnection(_database))
        {
            AccountEntity ae = connection.Get<AccountEntity>(request.AccountId);
            // The two values are separated by one space: "<AccountType> <ProviderAccountEMail>".
            return $"{ae.AccountType} {ae.ProviderAccountEMail}";
        }
    }
}
