/*
 * Searches one account's contacts for people whose name or email contains the search text.
 * Contacts without an email are skipped, and at most MaxResults rows come back.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries;
using XCalendarApp.SQLite;

namespace XCalendarApp.QueryHandlers.Handlers;

internal class ContactItemsSearchQueryHandler(CalendarDatabase database) : IRequestHandler<ContactItemsSearchQuery, List<MeetingPerson>>
{
    private readonly CalendarDatabase _database = database;

    public List<MeetingPerson> Handle(ContactItemsSearchQuery request)
    {
        using (var connection = new DbConnection(_database))
        {
            // Wrapping the text in % makes LIKE match it anywhere in the value; for example "ann"
            // becomes "%ann%" and matches "Joanna". The same pattern is bound twice because each
            // positional ? needs its own argument.
            var searchText = $"%{request.SearchText}%";
            return
                connection.Query<MeetingPerson>(
@"SELECT Name as DisplayName, EMail as EmailAddress FROM ContactItem WHERE AccountID = ? AND EMail is NOT NULL AND (Name like ? OR EMail like ?) LIMIT ?",
                    request.AccountID, searchText, searchText, request.MaxResults);
        }
    }
}
