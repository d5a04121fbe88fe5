/*
 * Loads a single expanded calendar-item row by its unique model id and returns the entity directly
 * as an ICalendarItem, opening a connection that is disposed when Handle returns.
 */
using System.Linq;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.Model.Data;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers.CalendarItems
{
    internal class CalendarItemFromExpandedQueryHandler : IRequestHandler<CalendarItemFromExpandedQuery, ICalendarItem>
    {
        private readonly CalendarDatabase _database;

        public CalendarItemFromExpandedQueryHandler(CalendarDatabase database)
        {
            _database = database;
        }

        public ICalendarItem Handle(CalendarItemFromExpandedQuery request)
        {
            using var con = new DbConnection(_database);
            // The id is bound in its string form; SingleOrDefault yields null when no row matches
            // and throws if more than one row does.
            var result = con.Query<CIExpandedDataEntity>("SELECT * FROM CIExpanded_data WHERE UniqueModelID = ?",
                request.UniqueModelID.ToString())
                .SingleOrDefault();
            return result;
        }
    }
}
