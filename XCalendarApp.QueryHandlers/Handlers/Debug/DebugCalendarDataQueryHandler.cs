/*
 * Produces a debug XML dump of the calendar entity stored under the request's CalendarId. It looks
 * the entity up with Get, where the two sibling debug handlers use Find.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Serialization;

using XCalendarApp.Queries.Debug;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers.Debug
{
    internal class DebugCalendarDataQueryHandler : IRequestHandler<DebugCalendarDataQuery, string>
    {
        private readonly Database _database;

        public DebugCalendarDataQueryHandler(CalendarDatabase database)
        {
            _database = database;
        }


        public string Handle(DebugCalendarDataQuery request)
        {
            using var con = new DbConnection(_database);
            var entity = con.Get<CalendarEntity>(request.CalendarId);
            return Serializers.SerializeXml(entity);
        }
    }
}
