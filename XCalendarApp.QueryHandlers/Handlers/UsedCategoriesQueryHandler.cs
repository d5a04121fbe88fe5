/*
 * Returns every distinct CategoryID found in CIExpanded_data, with no filter on account, date or
 * calendar. It reads the IDs through DistinctCategoryView rows.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Queries;
using XCalendarApp.QueryHandlers.Views;
using XCalendarApp.SQLite;

namespace XCalendarApp.QueryHandlers.Handlers;

internal class UsedCategoriesQueryHandler(CalendarDatabase database) : IRequestHandler<UsedCategoriesQuery, List<int>>
{
    private readonly CalendarDatabase _database = database;

    public List<int> Handle(UsedCategoriesQuery request)
    {
        using (var connection = new DbConnection(_database))
        {
            List<DistinctCategoryView> dcs = connection.Query<DistinctCategoryView>(
                "SELECT DISTINCT(CategoryID) FROM CIExpanded_data");
            return dcs.Select(dc => dc.CategoryID).ToList();
        }
    }
}
