/*
 * Fetches stored debug text for one appointment, calendar or account. Each method wraps its ID in
 * the matching debug query and sends it through the mediator, returning the handler's string
 * unchanged; no result is cached or checked here.
 */
namespace XCalendarApp.ProviderBase
{
    using System;
    using BraneLin.Apps.Common.DependencyServices;
    using BraneLin.Apps.Common.Mediator;
    using Model.Data;
    using Model.DebugData;
    using Queries.Debug;

    /// <summary>
    /// Returns stored debug text for one appointment, calendar or account through the debug
    /// queries.
    /// </summary>
    public class DebugDataManager : IDebugDataManager
    {
        public string GetAppointmentDebugData(UniqueModelID uniqueModelId)
        {
            // The mediator is looked up again on every call rather than kept in a field, so each
            // request uses whatever the dependency service holds at that moment.
            return XDependencyService.Get<IMediator>().Send<DebugAppointmentDataQuery, string>(new DebugAppointmentDataQuery(uniqueModelId));
        }

        public string GetCalendarDebugData(Guid calendarID)
        {
            return XDependencyService.Get<IMediator>().Send<DebugCalendarDataQuery, string>(new DebugCalendarDataQuery(calendarID));
        }

        public string GetAccountDebugData(Guid accountID)
        {
            return XDependencyService.Get<IMediator>().Send<DebugAccountDataQuery, string>(new DebugAccountDataQuery(accountID));
        }
    }
}
