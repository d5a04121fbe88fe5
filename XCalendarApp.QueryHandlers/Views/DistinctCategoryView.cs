/*
 * Holds the single CategoryID of each row from the distinct-category query.
 */
namespace XCalendarApp.QueryHandlers.Views;

public class DistinctCategoryView
{
    public int CategoryID { get; set; }
}
