/*
 * Connects an account to the Microsoft Graph calendar and contacts service by filling in the
 * provider-specific steps of the shared account base class. A sync or security scope first
 * installs OAuth settings and a token store, and only then resolves the Graph client into
 * _microsoftApi, so every other method needs one of those scope methods to have run first.
 * Receiving changes pages through delta queries, applies each page in its own transaction, and
 * saves the returned delta link so that a later run fetches only what changed. Sending changes
 * turns adds, patches, RSVP responses and deletes into API calls. Push notifications are set up by
 * listing the provider's subscriptions, cached for two minutes, and then either creating a
 * subscription or renewing the existing one.
 */
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Common.CalendarPushNotifications;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;
using Calendar = XCalendarApp.MicrosoftProvider.ProviderTypes.Calendar;
using CreateSubscriptionRequest = XCalendarApp.MicrosoftProvider.ProviderTypes.CreateSubscriptionRequest;
using Event = XCalendarApp.MicrosoftProvider.ProviderTypes.Event;
using Subscription = XCalendarApp.MicrosoftProvider.ProviderTypes.Subscription;
using UpdateSubscriptionRequest = XCalendarApp.MicrosoftProvider.ProviderTypes.UpdateSubscriptionRequest;
using User = XCalendarApp.MicrosoftProvider.ProviderTypes.User;

namespace XCalendarApp.MicrosoftGraphProvider
{
    /// <summary>
    /// Provider account that binds the base sync engine's generic type parameters to the Graph
    /// calendar, event and contact types.
    /// </summary>
    public class MicrosoftGraphAccount : AccountProviderBase<CachedMicrosoftCalendar, Calendar, CachedMicrosoftAppointment, Event, CachedMicrosoftContacts, CachedMicrosoftContact, Contact, MicrosoftAppointmentDbData, AccountOptionsBase>
    {
        /// <summary>
        /// Graph client taken from whichever scope was created most recently; it stays null until
        /// CreateSyncScope or CreateSecurityScope runs.
        /// </summary>
        private MicrosoftGraphApi _microsoftApi;

        // Cache for list subscriptions
        private DateTime? LastListSubscriptionsAtMicrosoft;
        /// <summary>
        /// Result of the last successful list call; it is set back to null when a list call fails.
        /// </summary>
        private List<Subscription>? LastListSubscriptionsResponse;
        /// <summary>
        /// Failure from the last list call, which is rethrown to callers until the two-minute
        /// window has passed.
        /// </summary>
        private Exception? LastListSubscriptionsException;

        /// <summary>
        /// All dependencies go straight to the base class; the Graph client is not set here but
        /// when a scope is created.
        /// </summary>
        public MicrosoftGraphAccount(IServiceProvider serviceProvider, IStorageManager<CachedMicrosoftCalendar, Calendar, CachedMicrosoftAppointment, Event, CachedMicrosoftContact, Contact> storageManager, IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings) : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
        {
        }

        public override AccountType AccountType
        {
            get { return AccountType.MicrosoftGraph; }
        }

        /// <summary>
        /// The order matters: the base scope comes first, then the OAuth settings and token storage
        /// contexts are registered, and only then is MicrosoftGraphApi resolved, so the client
        /// picks up this account's tokens. Refreshed tokens reach OnTokenRefresh through the
        /// callback.
        /// </summary>
        protected override async Task CreateSyncScope(IServiceProvider scope)
        {
            await base.CreateSyncScope(scope);

            scope.SetContext<IOAuth2Settings>(new OAuth2MicrosoftSettings());
            scope.SetContext<IOAuthTokenStorage>(new OAuthAccountTokenContext(this, t => { OnTokenRefresh(t); return Task.CompletedTask; }));

            _microsoftApi = scope.GetRequiredService<MicrosoftGraphApi>();
        }

        /// <summary>
        /// Uses the same order as the sync scope, but the token context is a fixed one built from
        /// the supplied security info rather than the account's refresh callback.
        /// </summary>
        protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
        {
            await base.CreateSecurityScope(scope, accountSecurityInfo);

            scope.SetContext<IOAuth2Settings>(new OAuth2MicrosoftSettings());
            scope.SetContext<IOAuthTokenStorage>(new OAuthFixedTokenContext(accountSecurityInfo));

            _microsoftApi = scope.GetRequiredService<MicrosoftGraphApi>();
        }

        protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
        {
            // Missing security info or a missing access token fails early with an authorization
            // error, before any network call is made.
            if (accountSecurityInfo == null || accountSecurityInfo.OAuth2AccessToken == null)
            {
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));
            }

            User currentUser = await _microsoftApi.GetCurrentUser();
            // Mail can be null, in which case the user principal name is used as the address.
            string email = currentUser.Mail ?? currentUser.UserPrincipalName;
            // A display name, when present, becomes the default description; without one, a label
            // is derived from the address.
            return new ProviderAccountInfo
            {
                ProviderAccountEMail = email,
                ProviderAccountID = currentUser.Id,
                DefaultAccountDescription = currentUser.DisplayName ?? GetAccountDescription(email),
            };
        }

        /// <summary>
        /// Checks the lower-cased address for each keyword in the order written and returns the
        /// label of the first match, so an address that contains several keywords gets the earliest
        /// one. An address that matches none gets the generic label.
        /// </summary>
        private static string GetAccountDescription(string email)
        {
            if (email.ToLowerInvariant().Contains("hotmail"))
                return "Hotmail";
            else if (email.ToLowerInvariant().Contains("outlook.com"))
                return "Outlook.com";
            else if (email.ToLowerInvariant().Contains("live"))
                return "Live";
            else if (email.ToLowerInvariant().Contains("office"))
                return "Office 365";
            return "Microsoft";
        }

        protected override async Task<ProviderCalendarList<Calendar>> GetProviderCalendarList()
        {
            List<Calendar> list = await _microsoftApi.GetCalendars();

            // Cancellation is checked after the network call and before any results are built.
            CheckCancelled();

            var retList = new ProviderCalendarList<Calendar>();
            foreach (var item in list)
            {
                // Graph calendars are given no time zone here, and the default category is looked
                // up from the calendar name.
                var info = new ProviderCalendarInfo<Calendar>
                {
                    CalendarID = item.Id,
                    Name = item.Name,
                    TimezoneId = null,
                    ProviderItem = item
                };
                info.DefaultCategoryID = GetCalendarCategoryIDFromName(info.Name);
                retList.Add(info);
            }
            return retList;
        }

        /// <summary>
        /// Syncs one calendar over the current expanded range. The stored sync state holds the
        /// delta link together with the range end that link was taken for.
        /// </summary>
        protected override async Task SyncReceiveCalendarFromProvider(CachedMicrosoftCalendar cachedMicrosoftCalendar, SyncResult syncResult)
        {
            // get the last sync range plus the delta link with sync results since that sync range
            var currentRange = _expandedDataManager.GetCurrentRange();
            var syncStartDateTime = currentRange.UtcExpandedStartDateTime;
            var syncEndDateTime = currentRange.UtcExpandedEndDateTime;

            (string? deltaLink, UtcDateTime? lastSyncEndDateTime) = GetSyncState(cachedMicrosoftCalendar);

            // A delta link only covers the range it was created for. When the stored end differs
            // from the current end, the old link first catches up the old range up to the stored
            // end, and then a fresh query with no delta link covers the new range, and its link is
            // the one kept. For example, stored end E1 and current end E2 give a catch-up to E1,
            // then a full fetch to E2. If no end was stored, the comparison is true and the
            // current end is used for both passes.
            if (deltaLink != null && lastSyncEndDateTime != syncEndDateTime)
            {
                // sync the last sync range with its stored 'delta' link
                await SyncReceiveCalendarFromProvider(cachedMicrosoftCalendar, syncResult, syncStartDateTime, lastSyncEndDateTime ?? syncEndDateTime, deltaLink);

                // sync the newer range
                deltaLink = null;
                deltaLink = await SyncReceiveCalendarFromProvider(cachedMicrosoftCalendar, syncResult, syncStartDateTime, syncEndDateTime, deltaLink);
            }
            else
            {
                // The ends match or there is no link yet, so one pass runs; a null link means a
                // full fetch of the range.
                deltaLink = await SyncReceiveCalendarFromProvider(cachedMicrosoftCalendar, syncResult, syncStartDateTime, syncEndDateTime, deltaLink);
            }

            // The new state is set on the calendar object and then saved in its own transaction.
            SetSyncState(cachedMicrosoftCalendar, deltaLink, syncEndDateTime);

            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    mStorageManager.UpdateCalendar(transaction, cachedMicrosoftCalendar);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Pages through one delta query. The first request passes the delta link, later ones pass
        /// the next link, and the loop ends when a response has no next link. Returns the newest
        /// delta link for the caller to store.
        /// </summary>
        private async Task<string> SyncReceiveCalendarFromProvider(CachedMicrosoftCalendar cachedMicrosoftCalendar, SyncResult syncResult, UtcDateTime syncStartDateTime, UtcDateTime syncEndDateTime, string deltaLink)
        {
            // Asks for at most 250 changes per page.
            int maxChangesReturned = 250;
            string? nextLink = null;

            int totalChangeCount = 0;
            int loopCount = 0;
            // A cap of 100 pages, about 25,000 changes at 250 per page, stops paging from running
            // without end.
            int limitLoopCount = 100;
            do
            {
                int changeCount = 0;

                loopCount++;
                if (loopCount > limitLoopCount)
                {
                    throw new Exception("Outlook graph calendar events max loop count reached=" + loopCount + ", totalChangeCount=" + totalChangeCount);
                }

                SyncEventsResponse? syncList;
                try
                {
                    syncList = await _microsoftApi.SyncEvents(cachedMicrosoftCalendar.ProviderCalendarID, maxChangesReturned,
                        syncStartDateTime.DateTime, syncEndDateTime.DateTime, deltaLink, nextLink);
                }
                catch (AccountRequestException ex)
                {
                    // If we get a 'Gone' (410) result the server told us our state was too old, get all events again
                    if (ex.HasHttpStatusCode(System.Net.HttpStatusCode.Gone) && totalChangeCount == 0 && deltaLink != null)
                    {
                        // A retry happens only when nothing has been applied yet and a delta link
                        // was in use; clearing both links turns the retry into a full fetch of the
                        // range.
                        nextLink = null;
                        deltaLink = null;
                        syncList = await _microsoftApi.SyncEvents(cachedMicrosoftCalendar.ProviderCalendarID, maxChangesReturned,
                            syncStartDateTime.DateTime, syncEndDateTime.DateTime, deltaLink, nextLink);
                    }
                    else
                    {
                        throw;
                    }
                }

                CheckCancelled();

                // When a page has no delta link, the previous one is kept, so intermediate pages
                // do not lose it.
                deltaLink = syncList.DeltaLink ?? deltaLink;
                nextLink = syncList.NextLink;

                // A null or empty value list skips the database work, but paging still continues.
                if (syncList.value?.Count > 0)
                {
                    changeCount = syncList.value.Count;
                    totalChangeCount += changeCount;
                    LogSync("Response change count: " + changeCount, cachedMicrosoftCalendar, null);

                    using (IUnitOfWork unitOfWork = GetUnitOfWork())
                    {
                        using (ITransaction transaction = unitOfWork.StartTransaction())
                        {
                            // Items without a SeriesMasterId are applied first; items that carry
                            // one are occurrences of a series and are handled afterwards, grouped
                            // by their master.
                            List<Event> events = syncList.value.Where(ev => string.IsNullOrEmpty(ev.SeriesMasterId)).ToList();
                            List<Event> eventsWithSeriesMaster = syncList.value.Where(ev => !string.IsNullOrEmpty(ev.SeriesMasterId)).ToList();

                            foreach (Event ev in events)
                            {
                                // Deleted or cancelled items fall through to the delete call, and
                                // all other items are created or updated.
                                if (!ev.IsDeleted())
                                {
                                    if (ev.IsCancelled != true)
                                    {
                                        SyncReceiveAppointmentCreateOrUpdate(transaction, cachedMicrosoftCalendar, ev, syncResult);
                                        continue;
                                    }
                                }
                                SyncReceiveAppointmentDelete(transaction, cachedMicrosoftCalendar, GetProviderItemID(ev), syncResult);
                            }
                            // Grouping by master means each master appointment is loaded and saved
                            // once per page rather than once per occurrence.
                            foreach (var occurrencesBySeriesMaster in eventsWithSeriesMaster.GroupBy(ev => ev.SeriesMasterId).ToList())
                            {
                                string? seriesMasterId = occurrencesBySeriesMaster.Key;
                                CachedMicrosoftAppointment? appointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedMicrosoftCalendar.CalendarID, seriesMasterId);
                                // Occurrences whose master is not stored locally are skipped.
                                if (appointment != null)
                                {
                                    foreach (var ev in occurrencesBySeriesMaster)
                                    {
                                        appointment.AddOccurrence(ev);
                                    }
                                    // After its occurrences are added, the appointment and its
                                    // expanded data are rewritten, its range is marked for update,
                                    // and it is counted as added.
                                    UpdateAppointmentAndExpanded(transaction, appointment);
                                    syncResult.UpdateRange.AddAppointment(appointment);
                                    syncResult.Added++;
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
            }
            while (nextLink != null);

            return deltaLink!;
        }

        /// <summary>
        /// Saves the state as the delta link, the separator "||" and the range end in RFC 3339
        /// form; GetSyncState splits this same format.
        /// </summary>
        private void SetSyncState(CachedMicrosoftCalendar cachedMicrosoftCalendar, string? deltaLink, UtcDateTime syncEndDateTime)
        {
            string s = deltaLink + "||" + syncEndDateTime.ToRfc3339String();
            cachedMicrosoftCalendar.SyncState = s;
        }

        /// <summary>
        /// An empty state gives no link and no end. A state without the separator is read as a link
        /// with no stored end.
        /// </summary>
        private (string? deltaLink, UtcDateTime? syncEndDateTime) GetSyncState(CachedMicrosoftCalendar cachedMicrosoftCalendar)
        {
            var s = cachedMicrosoftCalendar.SyncState;
            if (string.IsNullOrEmpty(s))
            {
                return (null, null);
            }

            var parts = s.Split("||");
            var deltaLink = parts[0];
            var syncEndDateTime = parts.Length <= 1 ? (UtcDateTime?)null : UtcDateTime.FromRfc3339String(parts[1]);
            return (deltaLink, syncEndDateTime);
        }

        /// <summary>
        /// Before a server update is applied, a recurring appointment's occurrence lists are
        /// cleared, so they are rebuilt from what the server sends instead of piling up.
        /// </summary>
        protected override void BeforeSyncReceiveAppointmentUpdate(CachedMicrosoftAppointment existingAppointment)
        {
            if (existingAppointment.IsRecurrence)
            {
                existingAppointment.Occurences = new List<Event>();
                existingAppointment.ModifiedOrDeletedOccurences = new List<Event>();
            }
        }

        /// <summary>
        /// Follows the same paging and 410 retry pattern as event sync, but over all contacts,
        /// starts from the stored contacts delta link, and stops after 40 pages.
        /// </summary>
        protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
        {
            int maxChangesReturned = 250;
            string? nextLink = null;
            string? deltaLink = LastContactsSyncState;

            int totalChangeCount = 0;
            int loopCount = 0;
            int limitLoopCount = 40;
            do
            {
                int changeCount = 0;

                loopCount++;
                if (loopCount > limitLoopCount)
                {
                    throw new Exception("Outlook graph contacts max loop count reached=" + loopCount.ToString() + ", totalChangeCount=" + totalChangeCount.ToString());
                }

                SyncContactsResponse? syncList;
                try
                {
                    syncList = await _microsoftApi.SyncContacts(maxChangesReturned, deltaLink, nextLink);
                }
                catch (AccountRequestException ex)
                {
                    // If we get a 'Gone' (410) result the server told us our state was too old, get all contacts again
                    if (ex.HasHttpStatusCode(System.Net.HttpStatusCode.Gone) && totalChangeCount == 0 && deltaLink != null)
                    {
                        nextLink = null;
                        deltaLink = null;
                        syncList = await _microsoftApi.SyncContacts(maxChangesReturned, deltaLink, nextLink);
                    }
                    else
                    {
                        throw;
                    }
                }

                CheckCancelled();

                deltaLink = syncList.DeltaLink ?? deltaLink;
                nextLink = syncList.NextLink;

                if (syncList.value?.Count > 0)
                {
                    changeCount = syncList.value.Count;
                    totalChangeCount += changeCount;
                    LogSync("Contacts Sync Response change count: " + changeCount);

                    using (IUnitOfWork unitOfWork = GetUnitOfWork())
                    {
                        using (ITransaction transaction = unitOfWork.StartTransaction())
                        {
                            foreach (Contact contact in syncList.value)
                            {
                                if (!contact.IsDeleted())
                                {
                                    // Only contacts with a birthday or at least one email address
                                    // are kept locally; any other contact is removed as if it had
                                    // been deleted, so a contact that loses both fields
                                    // disappears.
                                    if (contact.Birthday != null || contact.EmailAddresses?.Count > 0)
                                    {
                                        SyncReceiveContactCreateOrUpdate(transaction, contact, syncResult);
                                    }
                                    else
                                    {
                                        SyncReceiveContactDelete(transaction, contact, syncResult);
                                    }
                                }
                                else
                                {
                                    SyncReceiveContactDelete(transaction, contact, syncResult);
                                }
                            }

                            transaction.Commit();
                        }
                    }
                }
            }
            while (nextLink != null);

            // The delta link is saved only after every page has been applied, in a separate
            // transaction; if paging throws, the old link stays and the next run asks for those
            // changes again.
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    UpdateLastContactsSyncState(transaction, deltaLink);
                    transaction.Commit();
                }
            }
        }

        #region Provider Specific Implementations

        /// <summary>
        /// Builds a new provider event from the local appointment, adds it to the calendar's
        /// provider ID, and returns the server's copy.
        /// </summary>
        protected override async Task<Event> SyncSendAppointmentAddToProvider(CachedMicrosoftAppointment appointment)
        {
            CachedMicrosoftCalendar cachedMicrosoftCalendar = (CachedMicrosoftCalendar)appointment.Calendar!;
            Event newEvent = appointment.CreateNewProviderItem();
            return await _microsoftApi.AddEvent(cachedMicrosoftCalendar.ProviderCalendarItem!.Id, newEvent);
        }

        protected override async Task<Event> SyncSendAppointmentUpdateToProvider(CachedMicrosoftAppointment appointment)
        {
            string calendarId = ((CachedMicrosoftCalendar)appointment.Calendar!).ProviderCalendarItem!.Id;

            // A meeting attendee who is not the organizer can only respond, so the RSVP status is
            // sent instead of an edit; ResponseRequested counts as true when it is unknown.
            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
                try
                {
                    await _microsoftApi.RespondToEvent(appointment.ProviderItem!.Id, appointment.RsvpStatus, appointment.ProviderItem!.ResponseRequested ?? true);
                    // For any status other than Decline, the event is fetched again to get the
                    // server's state; for Decline, the cached item is returned with its response
                    // set to declined and no fetch is made.
                    if (appointment.RsvpStatus != RsvpType.Decline)
                    {
                        return await _microsoftApi.GetEvent(appointment.ProviderItem.Id);
                    }
                    else
                    {
                        Event retEvent = appointment.ProviderItem;
                        if (retEvent.ResponseStatus != null)
                        {
                            retEvent.ResponseStatus.Response = "declined";
                        }
                        return retEvent;
                    }
                }
                catch (AccountRequestException ex)
                {
                    // If we get a 400 'BadRequest' error the event was canceled. Just return the event as is...
                    //  Exception message: "Your request can't be completed. You can't respond to a meeting that's been canceled. (ErrorInvalidRequest)"
                    if (ex.HasHttpStatusCode(System.Net.HttpStatusCode.BadRequest) &&
                        ex.Message == "Your request can't be completed. You can't respond to a meeting that's been canceled. (ErrorInvalidRequest)"
                        )
                    {
                        return appointment.ProviderItem;
                    }
                    else
                        throw;
                }
            }
            else
            {
                // patch instead of update because we want to be able to clear properties as well.
                PatchEvent patchEvent = appointment.CreatePatchEvent();
                // Organizers and appointments that are not meetings are sent as a patch built from
                // the appointment.
                return await _microsoftApi.PatchEvent(patchEvent);
            }
        }

        /// <summary>
        /// A 404 counts as success, so deleting an event that is already gone at the provider does
        /// not fail the sync.
        /// </summary>
        protected override async Task SyncSendAppointmentDeleteFromProvider(CachedMicrosoftAppointment appointment)
        {
            CachedMicrosoftCalendar cachedMicrosoftCalendar = (CachedMicrosoftCalendar)appointment.Calendar!;

            try
            {
                await _microsoftApi.DeleteEvent(appointment.ProviderItem!.Id);
            }
            catch (AccountRequestException ex)
            {
                // If we get a 404 'NotFound' error the event was already deleted. Just return
                if (ex.HasHttpStatusCode(System.Net.HttpStatusCode.NotFound))
                {
                    return;
                }
                else
                    throw;
            }
        }

        /// <summary>
        /// Finds the provider instance by its original start time, and sends nothing if no such
        /// instance is known locally. An attendee responds for that instance only; otherwise a
        /// patch is built from the occurrence fields.
        /// </summary>
        protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedMicrosoftAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            CachedMicrosoftCalendar cachedMicrosoftCalendar = (CachedMicrosoftCalendar)appointment.Calendar!;
            string calendarId = cachedMicrosoftCalendar.ProviderCalendarItem!.Id;

            Event? occurrence = appointment.GetEventInstance(appointmentOccurrenceFields.OriginalStartDateTime);
            if (occurrence != null)
            {
                if (appointment.IsMeeting && !appointment.IsUserOrganizer)
                {
                    await _microsoftApi.RespondToEvent(occurrence.Id, appointmentOccurrenceFields.RsvpStatus, occurrence.ResponseRequested ?? true);
                }
                else
                {
                    // patch instead of update because we want to be able to clear properties as well.
                    PatchEvent patchEvent = CachedMicrosoftAppointment.CreatePatchEvent(occurrence.Id, appointmentOccurrenceFields, occurrence, cachedMicrosoftCalendar);
                    await _microsoftApi.PatchEvent(patchEvent);
                }
            }
        }

        /// <summary>
        /// Deletes only the matching instance, and does nothing when no instance is found.
        /// </summary>
        protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedMicrosoftAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            Event? occurrence = appointment.GetEventInstance(appointmentOccurrenceFields.OriginalStartDateTime);
            if (occurrence != null)
            {
                await _microsoftApi.DeleteEvent(occurrence.Id);
            }
        }

        protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
        {
            // for Yearly and monthly type recurrences the DayOfMonth is saved. Set the DatOfWeek also so it chan be found correctly.
            SetRecurrenceInfoExactDate(recurrenceInfo, true);
        }

        /// <summary>
        /// Event and contact IDs and last-updated values come from the provider items' own helpers.
        /// </summary>
        public override string? GetProviderItemID(Event item)
        {
            return item.GetID();
        }

        public override string? GetProviderItemLastUpdated(Event item)
        {
            return item.GetLastUpdated();
        }

        public override string? GetProviderItemID(Contact item)
        {
            return item.GetID();
        }

        public override string? GetProviderItemLastUpdated(Contact item)
        {
            return item.GetLastUpdated();
        }

        #endregion

        #region Push Subscriptions

        /// <summary>
        /// Renewal interval of one day, well inside the expiry set by GetMaxSubscriptionExpiration.
        /// </summary>
        protected override int SubscriptionRenewalDays => 1;

        /// <summary>
        /// Registers with the notification server to get a local subscription GUID, then looks in
        /// the cached provider list for a subscription pointing at that GUID's notify URL: if none
        /// exists one is created, and if one exists its expiry is extended.
        /// </summary>
        protected async override Task SubscribeCalendarNotificationsProvider(CachedMicrosoftCalendar cachedCalendar)
        {
            NotificationServerClient client = new();

            var subscriptionIdLocal = await client.RegisterSubscription(mCancellationToken, (byte)AccountType, ProviderAccountID, cachedCalendar.ProviderCalendarID);

            // The notification server has a problem returning if a new subscription is created. It gets stuck...
            // Need to check the subscriptions list to see if the subscription already exists.
            // Backup reason not using CreateOrRenew is that Outlook limits calling CreateSubscription to 1x/sec. 
            var subscriptions = await CachedListSubscriptionsAtMicrosoft();
            string? providerSubscriptionId = GetExistingProviderSubscriptionId(subscriptions, subscriptionIdLocal);
            if (providerSubscriptionId == null)
            {
                // subscription doesn't exist at provider... call create
                await SubscribeAtMicrosoft(cachedCalendar, subscriptionIdLocal);
                return;
            }

            // already exists at provider... call update to lengthen the lifetime
            await RenewSubscriptionAtMicrosoft(providerSubscriptionId);
        }

        /// <summary>
        /// Builds the notify URL from a fixed base and the local subscription GUID; this exact
        /// string is what the provider subscriptions are matched against.
        /// </summary>
        private string GetNotifyUrl(Guid subscriptionId) => "https://notifications.example" + "/" + "MicrosoftGraphNotifications/Notify" + "/" + subscriptionId;

        private string? GetExistingProviderSubscriptionId(List<Subscription> subscriptions, Guid subscriptionId)
        {
            string notifyUrl = GetNotifyUrl(subscriptionId);
            // Returns the provider ID of the first subscription whose notification URL matches
            // exactly, or null if none matches.
            return subscriptions.FirstOrDefault(s => s.NotificationURL == notifyUrl)?.Id;
        }

        /// <summary>
        /// Sets the expiry to 4170 minutes, that is 69.5 hours, after the current UTC time, as a
        /// UTC string.
        /// </summary>
        private string GetMaxSubscriptionExpiration() => DateTime.UtcNow.AddMinutes(4170).ToUtcString();

        /// <summary>
        /// Because of the 1x per second restrictions on Subscription calls, cache the last List Result and throw if the last is exception.
        /// </summary>
        /// <returns></returns>
        /// <exception cref="Exception"></exception>
        private async Task<List<Subscription>> CachedListSubscriptionsAtMicrosoft()
        {
            // A refresh happens when there has been no call yet or the last attempt is more than
            // two minutes old. Success and failure both record the time, so a failure is rethrown
            // to every caller for two minutes instead of calling the server again.
            if (LastListSubscriptionsAtMicrosoft == null || LastListSubscriptionsAtMicrosoft < DateTime.UtcNow.AddMinutes(-2))
            {
                try
                {
                    LastListSubscriptionsResponse = await ListSubscriptionsAtMicrosoft();
                    LastListSubscriptionsException = null;
                    LastListSubscriptionsAtMicrosoft = DateTime.UtcNow;
                }
                catch (Exception ex)
                {
                    LastListSubscriptionsResponse = null;
                    LastListSubscriptionsException = ex;
                    LastListSubscriptionsAtMicrosoft = DateTime.UtcNow;
                    throw;
                }
            }
            else
            {
                if (LastListSubscriptionsException != null)
                {
                    throw LastListSubscriptionsException;
                }
            }
            // Not null here: the value is either a fresh success or a cached success, because a
            // cached failure has already been thrown above.
            return LastListSubscriptionsResponse!;
        }

        private async Task<List<Subscription>> ListSubscriptionsAtMicrosoft()
        {
            return await _microsoftApi.ListSubscriptions();
        }

        /// <summary>
        /// Wraps the Microsoft API call.
        /// </summary>
        /// <param name="cachedCalendar"></param>
        /// <param name="subscriptionId"></param>
        /// <returns></returns>
        private async Task<string> SubscribeAtMicrosoft(CachedMicrosoftCalendar cachedCalendar, Guid subscriptionId)
        {
            // Requests created, updated and deleted notifications for this calendar's events,
            // requires TLS 1.2 and the standard expiry, and returns the provider's subscription
            // ID.
            CreateSubscriptionRequest createSubscriptionRequest = new CreateSubscriptionRequest
            {
                ChangeType = "created,updated,deleted",
                Resource = "me/calendars/" + cachedCalendar.ProviderCalendarID + "/events",
                NotificationUrl = GetNotifyUrl(subscriptionId),
                ExpirationDateTime = GetMaxSubscriptionExpiration(),
                LatestSupportedTlsVersion = "v1_2"
            };

            XCalendarApp.MicrosoftProvider.ProviderTypes.Subscription response = await _microsoftApi.CreateSubscription(createSubscriptionRequest);
            return response.Id!;
        }

        private async Task RenewSubscriptionAtMicrosoft(string providerSubscriptionID)
        {
            // Only the expiry is sent, so the resource and notify URL stay as they were when the
            // subscription was created.
            UpdateSubscriptionRequest updateSubscriptionRequest = new UpdateSubscriptionRequest
            {
                ExpirationDateTime = GetMaxSubscriptionExpiration(),
            };

            await _microsoftApi.UpdateSubscription(updateSubscriptionRequest, providerSubscriptionID);
        }

        private async Task DeleteSubscriptionAtMicrosoft(string providerSubscriptionID)
        {
            await _microsoftApi.DeleteSubscription(providerSubscriptionID);
        }

        #endregion
    }
}
