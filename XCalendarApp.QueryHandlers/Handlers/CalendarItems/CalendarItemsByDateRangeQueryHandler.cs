/*
 * Answers a date-range query by passing the request's range bounds, its view settings and its
 * widget flag to the shared helper. The type of those bounds decides which GetCalendarItems
 * overload handles the query, and the helper's list is returned unchanged.
 */
using System.Collections.Generic;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.Model.Data;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.QueryHandlers.Handlers.CalendarItems
{
    internal class CalendarItemsByDateRangeQueryHandler : IRequestHandler<CalendarItemsByDateRangeQuery, List<ICalendarItem>>
    {
        private readonly CalendarItemsHelper _calendarItemsHelper;

        public CalendarItemsByDateRangeQueryHandler(CalendarItemsHelper calendarItemsHelper)
        {
            _calendarItemsHelper = calendarItemsHelper;
        }

        public List<ICalendarItem> Handle(CalendarItemsByDateRangeQuery request)
        {
            return _calendarItemsHelper.GetCalendarItems(
                request.RangeDayStartDate,
                request.RangeDayEndDate,
                request.ViewSettings,
                request.WidgetFilter);
        }
    }
}
