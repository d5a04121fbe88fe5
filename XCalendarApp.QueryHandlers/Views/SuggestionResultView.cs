/*
 * Receives the single Suggestion column produced by the SuggestionsHelper query.
 */
namespace XCalendarApp.QueryHandlers.Views;

public class SuggestionResultView
{
    public string Suggestion { get; set; }
}
