/*
 * Looks up a calendar item by its UniqueModelID on a background thread. The lookup runs inside
 * ThreadHelper.RunInBackground and writes its result into a captured local, which is returned
 * after the await. The cancellation token is not used.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Threading;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.QueryHandlers.Handlers.Model;

internal class GetCalendarItemAsyncQueryHandler(IModel model) : IRequestHandlerAsync<GetCalendarItemAsyncQuery, ICalendarItem>
{
    private readonly global::XCalendarApp.Model.Model _model = (global::XCalendarApp.Model.Model)model;

    public async Task<ICalendarItem> Handle(GetCalendarItemAsyncQuery request, CancellationToken cancellationToken)
    {
        ICalendarItem? item = null;
        await ThreadHelper.RunInBackground(() =>
        {
            item = _model.GetCalendarItem(request.UniqueModelID);
        });

        // A null result from the lookup is passed through unchanged; the ! only silences the
        // compiler's nullable warning.
        return item!;
    }
}
