/*
 * Produces a debug dump of one stored appointment by looking it up with the ID from the request's
 * unique model id and serializing the entity to XML. The connection is disposed when Handle
 * returns.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Serialization;

using XCalendarApp.Queries.Debug;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.QueryHandlers.Handlers.Debug
{
    internal class DebugAppointmentDataQueryHandler : IRequestHandler<DebugAppointmentDataQuery, string>
    {
        private readonly Database _database;

        public DebugAppointmentDataQueryHandler(CalendarDatabase database)
        {
            _database = database;
        }

        public string Handle(DebugAppointmentDataQuery request)
        {
            using var con = new DbConnection(_database);
            var entity = con.Find<AppointmentItemEntity>(request.UniqueModelId.ID);
            return Serializers.SerializeXml(entity);
        }
    }
}
