/*
 * Counts the unanswered appointments that have not yet ended and belong to calendars whose Display
 * flag is 1. It returns the number straight from a COUNT(*) scalar query.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Invites;
using XCalendarApp.SQLite;

namespace XCalendarApp.QueryHandlers.Handlers.Invites;

internal class InvitesUnansweredCountQueryHandler(CalendarDatabase database) : IRequestHandler<InvitesUnansweredCountQuery, int>
{
    private readonly Database _database = database;

    public int Handle(InvitesUnansweredCountQuery request)
    {
        using (var connection = new DbConnection(_database))
        {
            var rsvpStatus = RsvpType.NotReplied;
            var sql =
                "SELECT COUNT(*) FROM AppointmentItem WHERE EndDateTimeUtcTicks > ? AND RsvpStatus = ? AND CalendarID IN (SELECT c.CalendarID FROM Calendar c WHERE c.Display = 1)";
            // The current UTC ticks fill the first ? and the enum, cast to int, fills the second.
            // An appointment ending exactly now is not counted, because the test is a strict
            // greater-than.
            return connection.ExecuteScalar<int>(sql, UtcDateTime.Now.Ticks, (int)rsvpStatus);
        }
    }
}
