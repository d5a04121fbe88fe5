/*
 * Keeps the expanded calendar data's stored time range and answers queries over that data. The
 * range is a single settings entity that is read, and changed one bound at a time, through a
 * short-lived UnitOfWork over the shared CalendarDatabase. Item, search and suggestion queries are
 * wrapped in query objects and sent through the mediator, and account lookups go to the
 * repository. Each method opens and disposes its own context, so no state is held between calls
 * beyond the three injected dependencies.
 */
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Repositories;
using XCalendarApp.Model.Settings;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Suggestions;
using XCalendarApp.SQLite;

namespace XCalendarApp.ProviderBase
{
    internal class ExpandedDataManager : IExpandedDataManager
    {
        private readonly CalendarDatabase _database;
        private readonly IMediator _mediator;
        private readonly ICalendarItemRepository _calendarItemRepository;

        public ExpandedDataManager(CalendarDatabase database, IMediator mediator, ICalendarItemRepository calendarItemRepository)
        {
            _database = database;
            _mediator = mediator;
            _calendarItemRepository = calendarItemRepository;
        }

        public IExpansionRange GetCurrentRange()
        {
            using (var context = new UnitOfWork(_database, false, false, nameof(GetCurrentRange)))
            {
                return context.DbContext.CIExpandedSettings.Get();
            }
        }

        /// <summary>
        /// Reads the current settings inside the transaction and changes only the start, so the
        /// stored end is kept as it is. The object returned is the same one that was written.
        /// </summary>
        public IExpansionRange UpdateStartDateTime(UtcDateTime expandedStartDateTime)
        {
            using (var context = new UnitOfWork(_database, false, false, nameof(UpdateStartDateTime)))
            {
                using (var trans = context.StartTransaction())
                {
                    var entity = context.DbContext.CIExpandedSettings.Get();
                    entity.UtcExpandedStartDateTime = expandedStartDateTime;
                    context.DbContext.CIExpandedSettings.Update(entity);
                    // Without this explicit commit, disposing the transaction rolls the new start
                    // back.
                    trans.Commit();
                    return entity;
                }
            }
        }

        /// <summary>
        /// Does the same as UpdateStartDateTime for the end bound; the stored start stays as it
        /// was.
        /// </summary>
        public IExpansionRange UpdateEndDateTime(UtcDateTime expandedEndDateTime)
        {
            using (var context = new UnitOfWork(_database, false, false, nameof(UpdateEndDateTime)))
            {
                using (var trans = context.StartTransaction())
                {
                    var entity = context.DbContext.CIExpandedSettings.Get();
                    entity.UtcExpandedEndDateTime = expandedEndDateTime;
                    context.DbContext.CIExpandedSettings.Update(entity);
                    trans.Commit();
                    return entity;
                }
            }
        }

        /// <summary>
        /// Moves today forward 25 months and then back to the first day of that month. For example,
        /// a mid-March today gives the first of April two years later. The result is therefore at
        /// most 25 months ahead and, when today falls late in a month, a little over 24 months
        /// ahead.
        /// </summary>
        public UtcDateTime GetNewEndDateTime()
        {
            var result = UtcDateTime.Today.AddMonths(25);
            result = result.GetFirstDayOfMonth();
            return result;
        }

        public List<int> GetUsedCategories()
        {
            using (var context = new UnitOfWork(_database, true, false, nameof(GetUsedCategories)))
            {
                return context.DbContext.CIExpanded.GetUsedCategories();
            }
        }

        /// <summary>
        /// All four arguments go into the query object, and the mediator's handler produces the
        /// list.
        /// </summary>
        public List<ICalendarItem> QueryCalendarItems(UtcDateTime dayStartDate, UtcDateTime dayEndDate, ViewSettings viewSettings, bool widgetFilter)
        {
            return _mediator.Send<CalendarItemsQuery, List<ICalendarItem>>(new CalendarItemsQuery(dayStartDate, dayEndDate, viewSettings, widgetFilter));
        }

        /// <summary>
        /// Guid.Empty means the ID matched no appointment and no contact.
        /// </summary>
        public Guid GetAccountIdForModelId(UniqueModelID uniqueModelID)
        {
            return _calendarItemRepository.AccountIdForModelId(uniqueModelID);
        }

        public ICalendarItem GetCalendarItemFromExpanded(UniqueModelID uniqueModelID)
        {
            using (var context = new UnitOfWork(_database, true, false, nameof(GetCalendarItemFromExpanded)))
            {
                // The expanded table is searched by the ID's string form rather than by the ID
                // object.
                return context.DbContext.CIExpanded.GetByUniqueModelID(uniqueModelID.ToString());
            }
        }

        /// <summary>
        /// The search handler leaves out the categories excluded in the registered view settings.
        /// </summary>
        public List<ICalendarItem> SearchCalendarItems(string queryText, ViewSettings viewSettings, bool future, int maxResults)
        {
            return _mediator.Send<SearchCalendarItemsQuery, List<ICalendarItem>>(new SearchCalendarItemsQuery(queryText, future, maxResults));
        }

        /// <summary>
        /// Blocks until the suggestion handler has answered; callers run it off the UI thread.
        /// </summary>
        public List<string> GetSubjectSuggestions(string searchText, int maxRows)
        {
            // GetAwaiter().GetResult() rethrows the handler's own exception rather than wrapping
            // it in an AggregateException.
            return _mediator.SendAsync<SubjectSuggestionsQuery, List<string>>(new SubjectSuggestionsQuery(searchText, maxRows)).GetAwaiter().GetResult();
        }

        public List<string> GetLocationSuggestions(string searchText, int maxRows)
        {
            // This call blocks in the same way as GetSubjectSuggestions until the location handler
            // has answered.
            return _mediator.SendAsync<LocationSuggestionsQuery, List<string>>(new LocationSuggestionsQuery(searchText, maxRows)).GetAwaiter().GetResult();
        }
    }
}
