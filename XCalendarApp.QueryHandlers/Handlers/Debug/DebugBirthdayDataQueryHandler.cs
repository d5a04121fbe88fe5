/*
 * Returns the raw provider data of a stored contact, looked up by the ID of the unique model id,
 * for debugging. A null ProviderDATA comes back as the literal "EMPTY" rather than null.
 */
using BraneLin.Apps.Common.Mediator;

using XCalendarApp.Queries.Debug;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers.Debug
{
    internal class DebugBirthdayDataQueryHandler : IRequestHandler<DebugBirthdayDataQuery, string>
    {
        private readonly Database _database;

        public DebugBirthdayDataQueryHandler(CalendarDatabase database)
        {
            _database = database;
        }

        public string Handle(DebugBirthdayDataQuery request)
        {
            using var con = new DbConnection(_database);
            var contact = con.Find<ContactItemEntity>(request.UniqueModelId.ID);
            return contact.ProviderDATA ?? "EMPTY";
        }
    }
}
