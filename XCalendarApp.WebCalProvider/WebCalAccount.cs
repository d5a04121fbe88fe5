/*
 * Runs a read-only webcal account that checks a feed address, exposes the feed as one calendar and
 * copies its events into local storage. Each scope method sets a WebCalApiContext before resolving
 * WebCalApi, and the other methods use the result through _webCalApi. A sync starts by clearing
 * WebCalApi's shared cache, so the calendar list and the receive step read one fresh download.
 * Receiving creates or updates stored appointments from the non-cancelled events, then deletes
 * stored appointments whose event ID is gone. Every send method throws.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using BraneLin.Apps.Common.Mediator;

namespace XCalendarApp.WebCalProvider
{

    public class WebCalAccount : AccountProviderBase<CachedWebCalCalendar, Calendar, CachedWebCalAppointment, Event, CachedWebCalContacts, CachedWebCalContact, string, WebCalAppointmentDbData, AccountOptionsBase>
    {
        /// <summary>
        /// Set only by the two scope methods; a call that needs it before either of them has run
        /// finds null.
        /// </summary>
        private WebCalApi _webCalApi;

        public WebCalAccount(IServiceProvider serviceProvider, IStorageManager<CachedWebCalCalendar, Calendar, CachedWebCalAppointment, Event, CachedWebCalContact, string> storageManager, IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
        {
            // Turned off because no contacts are received and the contact type throws on every
            // detail.
            mSupportedFeatures.BirthdaysFromContacts = false;
        }

        public override AccountType AccountType => AccountType.WebCal;

        protected override async Task CreateSyncScope(IServiceProvider scope)
        {
            await base.CreateSyncScope(scope);

            // The context must be set before WebCalApi is resolved, since its constructor reads
            // the context; this uses the stored account's security info.
            scope.SetContext(new WebCalApiContext(mAccountSecurityInfo));

            _webCalApi = scope.GetRequiredService<WebCalApi>();
        }

        protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
        {
            await base.CreateSecurityScope(scope, accountSecurityInfo);

            // Same order as above, but the context is built from the security info passed in
            // rather than the stored one.
            scope.SetContext(new WebCalApiContext(accountSecurityInfo));

            _webCalApi = scope.GetRequiredService<WebCalApi>();
        }

        /// <summary>
        /// After this, the first feed request of the sync downloads and later requests reuse that
        /// text. The cache is static, so cached feeds of other webcal accounts are cleared as well.
        /// </summary>
        protected override async Task InitSync(SyncParam syncParam)
        {
            // Clear the cached web cal data so that it is always fresh when syncing
            WebCalApi.ClearCache();
        }

        protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
        {
            // A null info or an empty address fails as missing authorization before any network
            // access.
            if (accountSecurityInfo == null || string.IsNullOrEmpty(accountSecurityInfo.ServerUrl))
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));

            if(!CheckWebCalUrl(accountSecurityInfo.ServerUrl))
                throw new AccountConnectionException(Localizer.GetString("InvalidWebCalAddress"));

            // Downloading and parsing the feed proves the address works; a failed request, or a
            // feed without exactly one calendar, throws here, and the parsed result is discarded.
            await _webCalApi.GetWebCalendarData();

            // The display value is the address without scheme or query. The ID is the whole
            // address in lower case, so two addresses that differ only in letter case get the same
            // ID.
            return new ProviderAccountInfo
            {
                ProviderAccountEMail = WebCalUrlToInfo(accountSecurityInfo.ServerUrl),
                ProviderAccountID = accountSecurityInfo.ServerUrl.ToLower(),
                DefaultAccountDescription = "Webcal"
            };
        }

        private bool CheckWebCalUrl(string serverUrl)
        {
            return !(!serverUrl.StartsWith("http://", StringComparison.CurrentCultureIgnoreCase) &&
                !serverUrl.StartsWith("https://", StringComparison.CurrentCultureIgnoreCase) &&
                !serverUrl.StartsWith("webcal://", StringComparison.CurrentCultureIgnoreCase) &&
                !serverUrl.StartsWith("webcals://", StringComparison.CurrentCultureIgnoreCase));
        }

        private string WebCalUrlToInfo(string serverUrl)
        {
            Regex regex;

            regex = new Regex("webcal://", RegexOptions.IgnoreCase);
            serverUrl = regex.Replace(serverUrl, "");

            regex = new Regex("http://", RegexOptions.IgnoreCase);
            serverUrl = regex.Replace(serverUrl, "");

            regex = new Regex("https://", RegexOptions.IgnoreCase);
            serverUrl = regex.Replace(serverUrl, "");

            regex = new Regex(@"\?.*$", RegexOptions.IgnoreCase);
            serverUrl = regex.Replace(serverUrl, "");

            return serverUrl;
        }

        /// <summary>
        /// No advanced features for webcal provider, simply return the provider event (there is just dallalin). Don't handle duplicate
        /// events per account because it is a read-only provider.
        /// </summary>
        protected override async Task<ProviderCalendarList<Calendar>> GetProviderCalendarList()
        {
            var providerEvents = await _webCalApi.GetWebCalendarData();

            ProviderCalendarList<Calendar> calendarList = new ProviderCalendarList<Calendar>();
            // The feed becomes exactly one calendar with a fixed ID. Its name falls back to
            // Calendar when X-WR-CALNAME is missing, and the parsed calendar is kept as the
            // provider item that HasChanged later compares.
            calendarList.Add(new ProviderCalendarInfo<Calendar> { CalendarID = "DefaultWebCalID", Name = providerEvents.GetCalName() ?? "Calendar", DefaultCategoryID = 8, ProviderItem = providerEvents });

            return calendarList;
        }

        protected override int? BackgroundSyncIntervalInMinutes => _applicationSettings.WebcalBackgroundSyncIntervalInMinutes;

        protected override async Task SyncReceiveCalendarFromProvider(CachedWebCalCalendar cachedWebcalCalendar, SyncResult syncResult)
        {
            // After the first download of the sync this is served from the cache. Cancelled events
            // are dropped, so an event that becomes cancelled is deleted locally like a removed
            // one. The filter is lazy and runs again each time the sequence is enumerated.
            var appointments = (await _webCalApi.GetWebCalendarData()).Events.Where(e => e.Status != Statuses.Cancelled);
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (Event webcalEvent in appointments)
                    {
                        // Events are matched by provider ID, which is the event's UID, within this
                        // calendar.
                        CachedWebCalAppointment existingAppointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedWebcalCalendar.CalendarID, this.GetProviderItemID(webcalEvent));
                        // New events, and events that Equals reports as different from the stored
                        // provider item, go through the same create-or-update call; unchanged ones
                        // are skipped.
                        if (existingAppointment == null)
                        {
                            SyncReceiveAppointmentCreateOrUpdate(transaction, cachedWebcalCalendar, webcalEvent, syncResult);
                        }
                        else if (!webcalEvent.Equals(existingAppointment.ProviderItem))
                        {
                            SyncReceiveAppointmentCreateOrUpdate(transaction, cachedWebcalCalendar, webcalEvent, syncResult);
                        }
                    }

                    // Creates and updates are committed before the stored list is read below, so
                    // new appointments are already present there and match the feed by ID.
                    transaction.Commit();
                }

                // Get local appointmenta that no longer exist in webcal events and perform deletion
                UtcDateTime fromDateTime = UtcDateTime.MinValue;
                // Starting from UtcDateTime.MinValue puts no lower time bound on the list.
                List<CachedWebCalAppointment> cachedAppointments = mStorageManager.GetAppointmentsNonHistoric(unitOfWork, cachedWebcalCalendar.CalendarID, fromDateTime);

                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (var cachedWebcalAppointment in cachedAppointments)
                    {
                        var cachedEventObject = cachedWebcalAppointment.ProviderItem;
                        // Appointments without a stored provider item are left alone, since they
                        // have no ID to compare.
                        if (cachedEventObject != null)
                        {
                            // Scans the filtered feed events once for each stored appointment, so
                            // the work grows with both counts; an appointment with no matching ID
                            // is deleted.
                            if (!appointments.Where(e => GetProviderItemID(e) == GetProviderItemID(cachedEventObject)).Any())
                            {
                                SyncReceiveAppointmentDelete(transaction, cachedWebcalCalendar, GetProviderItemID(cachedEventObject), syncResult);
                            }
                        }
                    }

                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Nothing to receive, because the feed carries no contacts.
        /// </summary>
        protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
        {
            // No contacts provided by webcal provider
            return;
        }

        //
        // Adding, changing and removing is not possible for webcal since it is a read-only provider
        //

        protected override Task<Event> SyncSendAppointmentAddToProvider(CachedWebCalAppointment appointment)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(SyncSendAppointmentAddToProvider));
        }

        protected override Task<Event> SyncSendAppointmentUpdateToProvider(CachedWebCalAppointment appointment)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(SyncSendAppointmentUpdateToProvider));
        }

        protected override Task SyncSendAppointmentDeleteFromProvider(CachedWebCalAppointment appointment)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(SyncSendAppointmentDeleteFromProvider));
        }

        protected override Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedWebCalAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(SyncSendAppointmentOccurrenceUpdateToProvider));
        }

        protected override Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedWebCalAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(SyncSendAppointmentOccurrenceDeleteFromProvider));
        }

        public override string GetProviderItemID(Event evt)
        {
            return evt.GetID();
        }

        public override string GetProviderItemLastUpdated(Event evt)
        {
            return evt.GetLastUpdated();
        }

        /// <summary>
        /// The string overloads serve the contact type, which receives nothing here, and they
        /// throw.
        /// </summary>
        public override string GetProviderItemID(string item)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(GetProviderItemID));
        }

        public override string GetProviderItemLastUpdated(string item)
        {
            throw ExceptionCreator.CreateNotImplementedException(nameof(GetProviderItemLastUpdated));
        }
    }
}
