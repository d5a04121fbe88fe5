/*
 * Registers the query side of the app in the dependency injection container. It first adds four
 * shared singletons: the query settings and three helpers. It then maps each query type and its
 * result type to the handler class that answers it. Handlers whose Handle method returns a Task
 * are registered with AddRequestHandlerAsync, and the others with AddRequestHandler. Each handler
 * receives what it needs through its constructor, such as CalendarDatabase, IModel, ViewSettings
 * or one of the helpers. So those services must also be present in the container when a handler is
 * resolved.
 */
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Queries.Accounts;
using XCalendarApp.Model.Data;
using XCalendarApp.Queries;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Debug;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Model;
using XCalendarApp.Queries.Suggestions;
using XCalendarApp.Queries.Views;
using XCalendarApp.QueryHandlers.Handlers;
using XCalendarApp.QueryHandlers.Handlers.Accounts;
using XCalendarApp.QueryHandlers.Handlers.CalendarItems;
using XCalendarApp.QueryHandlers.Handlers.Debug;
using XCalendarApp.QueryHandlers.Handlers.Invites;
using XCalendarApp.QueryHandlers.Handlers.Model;
using XCalendarApp.QueryHandlers.Handlers.Suggestions;

namespace XCalendarApp.QueryHandlers
{
    public static class Ext
    {
        /// <summary>
        /// Returns the same collection it received, so callers can chain further registrations
        /// after it.
        /// </summary>
        public static IServiceCollection AddQueryHandlers(this IServiceCollection services)
        {
            // QuerySettings reads ApplicationSettings on every access of its RSVP list, so a
            // single shared instance still reflects later changes to the setting.
            services.AddSingleton<QuerySettings>();
            services.AddSingleton<CalendarItemsHelper>();
            // SuggestionsHelper and InvitesHelper hold only the database reference and open a new
            // connection on each call, so one shared instance carries no state between queries.
            services.AddSingleton<SuggestionsHelper>();
            services.AddSingleton<InvitesHelper>();

            // CalendarItemFromExpanded
            services.AddRequestHandler<CalendarItemFromExpandedQuery, ICalendarItem, CalendarItemFromExpandedQueryHandler>();

            // CalendarItems
            services.AddRequestHandler<CalendarItemsQuery, List<ICalendarItem>, CalendarItemsQueryHandler>();
            services.AddRequestHandler<CalendarItemsByDateRangeQuery, List<ICalendarItem>, CalendarItemsByDateRangeQueryHandler>();
            services.AddRequestHandler<SearchCalendarItemsQuery, List<ICalendarItem>, SearchCalendarItemsQueryHandler>();

            // UsedCategories
            services.AddRequestHandler<UsedCategoriesQuery, List<int>, UsedCategoriesQueryHandler>();

            // Suggestions
            services.AddRequestHandlerAsync<SubjectSuggestionsQuery, List<string>, SubjectSuggestionsQueryHandler>();
            // Both suggestion handlers run their query through ThreadHelper.RunInBackground and
            // return a Task, which is why they use the async registration.
            services.AddRequestHandlerAsync<LocationSuggestionsQuery, List<string>, LocationSuggestionsQueryHandler>();

            // Invites
            services.AddRequestHandler<InvitesUnansweredQuery, List<InviteDataView>, InvitesUnansweredQueryHandler>();
            services.AddRequestHandler<InvitesHistoryQuery, List<InviteDataView>, InvitesHistoryQueryHandler>();
            // The count query returns a single scalar rather than a list of rows.
            services.AddRequestHandler<InvitesUnansweredCountQuery, int, InvitesUnansweredCountQueryHandler>();

            // Debug
            services.AddRequestHandler<DebugAccountDataQuery, string, DebugAccountDataQueryHandler>();
            // The debug handlers each reduce the data they load to one formatted string.
            services.AddRequestHandler<DebugCalendarDataQuery, string, DebugCalendarDataQueryHandler>();
            services.AddRequestHandler<DebugAppointmentDataQuery, string, DebugAppointmentDataQueryHandler>();
            services.AddRequestHandler<DebugBirthdayDataQuery, string, DebugBirthdayDataQueryHandler>();

            // Accounts
            services.AddRequestHandlerAsync<AvailableAccountTypesQuery, List<AccountType>, AvailableAccountTypesQueryHandler>();
            services.AddRequestHandlerAsync<AccountAuthorizationModeQuery, AccountAuthorizationMode, AccountAuthorizationModeQueryHandler>();
            services.AddRequestHandlerAsync<AccountOAuth2SigninQuery, IOAuth2Signin, AccountOAuth2SigninQueryHandler>();

            // Accounts
            services.AddRequestHandler<AllAccountsQuery, List<AccountViewData>, AllAccountsQueryHandler>();

            // ContactItems
            services.AddRequestHandler<ContactItemsSearchQuery, List<MeetingPerson>, ContactItemsSearchQueryHandler>();

            // Model
            services.AddRequestHandlerAsync<SearchMeetingContactsQuery, List<MeetingPerson>, SearchMeetingContactsQueryHandler>();
            // Both of the next two handlers call the model's GetCalendarItem; the async variant
            // only moves that call onto a background thread.
            services.AddRequestHandler<GetCalendarItemQuery, ICalendarItem, GetCalendarItemQueryHandler>();
            services.AddRequestHandlerAsync<GetCalendarItemAsyncQuery, ICalendarItem, GetCalendarItemAsyncQueryHandler>();
            services.AddRequestHandler<GetAccountsQuery, List<IAccount>, GetAccountsQueryHandler>();
            services.AddRequestHandler<GetCalendarAccountsQuery, List<ICalendarAccount>, GetCalendarAccountsQueryHandler>();

            return services;
        }
    }
}
