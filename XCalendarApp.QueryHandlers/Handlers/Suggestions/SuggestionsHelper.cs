/*
 * Returns the distinct values of one CIExpanded_data column that contain the search text, most
 * frequent first, for rows ending after a cutoff one year back. At most maxRows values are
 * returned. fieldName and maxRows are written into the SQL text rather than bound, so fieldName
 * must be a column of that table.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.QueryHandlers.Views;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Extensions;

namespace XCalendarApp.QueryHandlers.Handlers.Suggestions;

public class SuggestionsHelper(CalendarDatabase database)
{
    private readonly CalendarDatabase _database = database;

    public List<string> GetFieldSuggestions(string fieldName, string searchText, int maxRows)
    {
        using (var connection = new DbConnection(_database))
        {
            // The cutoff is the UTC ticks of one year before now, so an item that ended thirteen
            // months ago is ignored.
            var year = UtcDateTime.Now.AddYears(-1).Ticks;
            var sql = $"SELECT d.{fieldName} as Suggestion "
                      + $"FROM CIExpanded_data d "
                      + $"WHERE d.{fieldName} like ? and d.EndDateTimeUtcTicks > ? and d.RsvpStatus = ? and d.CalendarItemType = ? "
                      + $"GROUP BY d.{fieldName} "
                      + $"ORDER BY count(*) desc "
                      + $"LIMIT {maxRows}"
                      + Environment.NewLine;

            // An empty searchText becomes "%%", which LIKE matches against every non-null value.
            searchText = "%" + searchText + "%";
            // Arguments follow the order of the ? marks: the pattern, the cutoff ticks, 0 for
            // RsvpStatus and 1 for CalendarItemType. Grouping with ORDER BY count(*) desc puts a
            // value seen 5 times ahead of one seen twice.
            var distinctValues = connection.Query<SuggestionResultView>(sql, searchText, year, 0, 1);
            return distinctValues.Select(sr => sr.Suggestion).ToList();
        }
    }
}
