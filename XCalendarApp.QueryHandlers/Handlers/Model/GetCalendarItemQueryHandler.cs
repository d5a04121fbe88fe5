/*
 * Looks up a calendar item by its UniqueModelID synchronously on the caller's thread. The ! lets a
 * null result from the model pass out under a non-nullable return type.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.QueryHandlers.Handlers.Model;

internal class GetCalendarItemQueryHandler(IModel model) : IRequestHandler<GetCalendarItemQuery, ICalendarItem>
{
    private readonly global::XCalendarApp.Model.Model _model = (global::XCalendarApp.Model.Model)model;

    public ICalendarItem Handle(GetCalendarItemQuery request)
    {
        return _model.GetCalendarItem(request.UniqueModelID)!;
    }
}
