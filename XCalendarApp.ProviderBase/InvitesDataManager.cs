namespace XCalendarApp.ProviderBase
{
    using System.Collections.Generic;
    using System.Linq;
    using BraneLin.Apps.Common.DependencyServices;
    using BraneLin.Apps.Common.Mediator;
    using XCalendarApp.Model.Data;
    using XCalendarApp.Model.InvitesData;
    using XCalendarApp.Model.Settings;
    using XCalendarApp.Queries.Invites;
    using XCalendarApp.Queries.Views;
    using XCalendarApp.QueryHandlers.Handlers.Invites;
    using XCalendarApp.Common.Timezones;
    using XCalendarApp.Common.Timezones.DateTimes;

    /// <summary>
    /// Class InvitesDataManager.
    /// </summary>
    /// <seealso cref="XCalendarApp.Model.InvitesData.IInvitesDataManager" />
    public class InvitesDataManager : IInvitesDataManager
    {
        /// <summary>
        /// Gets the unanswered.
        /// </summary>
        /// <param name="viewSettings">The view settings.</param>
        /// <returns>List&lt;IInviteData&gt;.</returns>
        public List<IInviteData> GetUnanswered(ViewSettings viewSettings)
        {
            // Passing the current UTC time as the lower bound drops invites that have already
            // passed.
            return GetInvites(RsvpType.NotReplied, viewSettings, UtcDateTime.Now);
        }

        /// <summary>
        /// Gets the history.
        /// </summary>
        /// <param name="viewSettings">The view settings.</param>
        /// <returns>List&lt;IInviteData&gt;.</returns>
        public List<IInviteData> GetHistory(ViewSettings viewSettings)
        {
            // Taken in app-local time, not UTC, so it compares directly with AppEndDateTime, which
            // the filter reads as local for timezoneless events.
            var now = AppDateTime.Now;

            // can't filter by date here because some events are timezoneless (all-day for example)
            return GetInvites(RsvpType.Accept, viewSettings, null).Where(i => (i.RsvpStatus != RsvpType.NotReplied) || (i.AppEndDateTime < now)).ToList();
        }

        /// <summary>
        /// Gets the invites.
        /// </summary>
        /// <param name="rsvpStatus">The rsvp status.</param>
        /// <param name="viewSettings">The view settings.</param>
        /// <param name="dtFrom">The dt from.</param>
        /// <returns>List&lt;IInviteData&gt;.</returns>
        private List<IInviteData> GetInvites(RsvpType rsvpStatus, ViewSettings viewSettings, UtcDateTime? dtFrom)
        {
            // A null dtFrom means no date bound.
            return Appointments2Invites(XDependencyService.Get<InvitesHelper>().GetInvites(rsvpStatus, viewSettings, dtFrom));
        }

        /// <summary>
        /// Converts the appointments to invites.
        /// </summary>
        /// <param name="appointments">The appointments.</param>
        /// <returns>List&lt;IInviteData&gt;.</returns>
        private List<IInviteData> Appointments2Invites(List<InviteDataView> appointments)
        {
            // Every field is copied unchanged.
            return appointments.Select(a => new InviteData
            {
                UniqueModelID = a.UniqueModelID,
                CategoryID = a.CategoryID,
                IsRecurrence = a.IsRecurrence,
                Location = a.Location,
                OrganizerName = a.OrganizerName,
                RsvpStatus = a.RsvpStatus,
                AppStartDateTime = a.AppStartDateTime,
                AppEndDateTime = a.AppEndDateTime,
                Subject = a.Subject,
                RespondUrl = a.RespondUrl
            }).Cast<IInviteData>().ToList();
        }

        /// <summary>
        /// Gets the unanswered count.
        /// </summary>
        /// <returns>System.Int32.</returns>
        public int GetUnansweredCount()
        {
            // This count applies no category filter, so it can differ from the length of
            // GetUnanswered.
            return XDependencyService.Get<IMediator>().Send<InvitesUnansweredCountQuery, int>(new InvitesUnansweredCountQuery());
        }
    }
}
