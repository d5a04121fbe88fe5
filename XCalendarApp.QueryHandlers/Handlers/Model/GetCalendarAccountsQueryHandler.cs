/*
 * Returns the model's CalendarAccounts list. As the constructor casts IModel to the concrete Model
 * class, a different implementation fails with InvalidCastException when the handler is built.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries.Model;

namespace XCalendarApp.QueryHandlers.Handlers.Model;

internal class GetCalendarAccountsQueryHandler(IModel model) : IRequestHandler<GetCalendarAccountsQuery, List<ICalendarAccount>>
{
    private readonly global::XCalendarApp.Model.Model _model = (global::XCalendarApp.Model.Model)model;

    public List<ICalendarAccount> Handle(GetCalendarAccountsQuery request)
    {
        return _model.CalendarAccounts;
    }
}
