/*
 * Answers a calendar-items query by passing the request's day bounds, its view settings and its
 * widget flag to the shared helper. The type of those bounds decides which GetCalendarItems
 * overload runs.
 */
using System.Collections.Generic;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.Model.Data;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.QueryHandlers.Handlers.CalendarItems
{
    internal class CalendarItemsQueryHandler : IRequestHandler<CalendarItemsQuery, List<ICalendarItem>>
    {
        private readonly CalendarItemsHelper _calendarItemsHelper;

        public CalendarItemsQueryHandler(CalendarItemsHelper calendarItemsHelper)
        {
            _calendarItemsHelper = calendarItemsHelper;
        }

        public List<ICalendarItem> Handle(CalendarItemsQuery request)
        {
            return _calendarItemsHelper.GetCalendarItems(
                request.DayStartDate,
                request.DayEndDate,
                request.ViewSettings,
                request.WidgetFilter);
        }
    }
}
