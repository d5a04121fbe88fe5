/*
 * Runs a text search over expanded calendar items. The request gives the text, the direction and
 * the result limit, while excluded categories and RSVP statuses come from the injected settings.
 */
using System.Collections.Generic;
using System.Linq;

using BraneLin.Apps.Common.Mediator;

using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.CalendarItems;

namespace XCalendarApp.QueryHandlers.Handlers.CalendarItems
{
    internal class SearchCalendarItemsQueryHandler : IRequestHandler<SearchCalendarItemsQuery, List<ICalendarItem>>
    {
        private readonly ViewSettings _viewSettings;
        private readonly QuerySettings _querySettings;
        private readonly CalendarItemsHelper _calendarItemsHelper;

        public SearchCalendarItemsQueryHandler(ViewSettings viewSettings, QuerySettings querySettings, CalendarItemsHelper calendarItemsHelper)
        {
            _viewSettings = viewSettings;
            _querySettings = querySettings;
            _calendarItemsHelper = calendarItemsHelper;
        }

        public List<ICalendarItem> Handle(SearchCalendarItemsQuery request)
        {
            // Unlike the range queries, this request cannot override view settings, so the
            // injected categories always apply.
            var result = _calendarItemsHelper.Search(request.QueryText, _viewSettings.ExcludedCategories.ToList(),
                _querySettings.QueryRsvpStatus, request.Future, request.MaxResults);
            // The entity list is copied into a list typed as ICalendarItem; the objects themselves
            // are not copied.
            return result.ToList<ICalendarItem>();
        }
    }
}
