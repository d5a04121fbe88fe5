/*
 * Builds location suggestions. It runs SuggestionsHelper.GetFieldSuggestions for the Location
 * column on a background thread and returns the list the helper produced.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.Queries.Suggestions;

namespace XCalendarApp.QueryHandlers.Handlers.Suggestions;

internal class LocationSuggestionsQueryHandler(SuggestionsHelper suggestionsHelper) : IRequestHandlerAsync<LocationSuggestionsQuery, List<string>>
{
    private readonly SuggestionsHelper _suggestionsHelper = suggestionsHelper;

    public async Task<List<string>> Handle(LocationSuggestionsQuery request, CancellationToken cancellationToken)
    {
        // The empty list is only an initial value; the background delegate replaces it with the
        // helper's result before the await completes.
        List<string> result = [];
        await ThreadHelper.RunInBackground(() =>
        {
            result = _suggestionsHelper.GetFieldSuggestions("Location",
                request.SearchText,
                request.MaxRows);
        });

        return result;
    }
}
