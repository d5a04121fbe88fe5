/*
 * Holds a single suggestion string as a plain result object.
 */
namespace XCalendarApp.SQLite.Reports
{
    public class SuggestionResult
    {
        public string Suggestion { get; set; }
    }
}
