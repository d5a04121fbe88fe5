/*
 * Keeps a CalDAV account's calendars and events in step between the server and the local store,
 * and also holds a CardDAV contacts path. On receive, a calendar is diffed by sync token when the
 * server supports it and by ctag plus per-item etag otherwise. Bodies for changed hrefs are
 * fetched in batches of 100. Deletes, upserts, recurrence modifications and the new sync state are
 * then written in one transaction. On send, local adds, updates, deletes and single-occurrence
 * edits go back as whole series. The scope methods store the current connection, and the lazily
 * created server object keeps whichever connection was current when it was first built.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Linq;
using System.Threading.Tasks;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.SQLite;
using XCalendarApp.ICal;
using XCalendarApp.Common;
using XCalendarApp.Common.Net;
using XCalendarApp.Common.Extensions;

using Dav.Client;
using Dav.Client.CalDav;
using Dav.Client.CardDav;
using Dav.Client.Common;

using CalDav.iCalendar;
using CardDav.vCard;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using BraneLin.Apps.Common.Mediator;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.CalDavBaseProvider
{
    /// <summary>
    /// Generic over the cached calendar type; subclasses supply the connection and the CalDAV and
    /// CardDAV URLs through the abstract members.
    /// </summary>
    public abstract class CalDavBaseAccount<TCachedCalDavBaseCalendar>
    : AccountProviderBase
        <
            TCachedCalDavBaseCalendar,
            CalendarProperties,
            CachedCalDavBaseAppointment,
            Event,
            CachedCalDavBaseContacts,
            CachedCalDavBaseContact,
            VCard,
            CalDavBaseAppointmentDbData,
            CaldavAccountOptions
        >
        where TCachedCalDavBaseCalendar : CachedCalDavBaseCalendar, new()
    {
        /// <summary>
        /// Built on the first GetCalDavClient call and reused after that; only
        /// CheckProviderAccountInfo clears it, so a later scope's connection does not reach an
        /// existing server object.
        /// </summary>
        private CalDavServer cachedDavServer;

        /// <summary>
        /// The connection of the current sync or security scope, set by CreateSyncScope and
        /// CreateSecurityScope.
        /// </summary>
        private IConnection davConnection;

        #region CalDavClient

        /// <summary>
        /// The security info is read only when the server object is first created; after that every
        /// call returns the cached object whatever argument is passed.
        /// </summary>
        protected async Task<CalDavServer> GetCalDavClient(AccountSecurityInfo accountSecurityInfo)
        {
            if (cachedDavServer == null)
            {
                IConnection newConnection = davConnection;
                cachedDavServer = await CalDavServer.Create(GetCalDavServerUrl(accountSecurityInfo), newConnection);
            }

            return cachedDavServer;
        }

        /// <summary>
        /// Unlike the calendar client, this is not cached: every call creates a new server object
        /// over the scope's connection.
        /// </summary>
        private async Task<CardDavServer> GetCardDavClient(AccountSecurityInfo accountSecurityInfo)
        {
            IConnection newConnection = davConnection;
            return await CardDavServer.Create(GetCardDavServerUrl(accountSecurityInfo), newConnection);
        }

        /// <summary>
        /// The connection is resolved from the scope after the base contexts are set, so it is
        /// bound to that scope's cancellation and credentials.
        /// </summary>
        protected abstract IConnection GetDavConnection(IServiceProvider scope);

        protected override async Task CreateSyncScope(IServiceProvider scope)
        {
            await base.CreateSyncScope(scope);
            // Only the connection field is replaced here; an already cached server object keeps
            // the connection it was created with.
            davConnection = GetDavConnection(scope);
        }

        protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
        {
            await base.CreateSecurityScope(scope, accountSecurityInfo);
            davConnection = GetDavConnection(scope);
        }

        protected abstract String GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo);

        protected abstract String GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo);

        #endregion

        /// <summary>
        /// With birthdays from contacts switched off, SyncReceiveContactsFromProvider skips all of
        /// its work unless something turns the flag back on.
        /// </summary>
        public CalDavBaseAccount(IServiceProvider serviceProvider, IStorageManager<TCachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, VCard> storageManager,
            IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
            : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
        {
            mSupportedFeatures.BirthdaysFromContacts = false;
        }

        #region Sync Account Provider

        protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(
            AccountSecurityInfo accountSecurityInfo)
        {
            // Cleared first so the server object is rebuilt from the URL in the security info
            // under check, not from an earlier account's data.
            cachedDavServer = null;
            if (accountSecurityInfo == null)
            {
                throw new AccountAuthorizationException(
                    AccountAuthorizationErrorCode.Unknown,
                    Localizer.GetString("AuthorizationInformationMissing"));
            }

            CalDavServer calDavClient = await GetCalDavClient(accountSecurityInfo);

            // The principal request runs in both branches, so a failing server aborts the check
            // even when the new ID format leaves its result unused.
            String providerAccountID = await calDavClient.GetCurrentUserPrincipal();

            if (mApplicationSettings.UseNewCaldavAccountId)
            {
                return new ProviderAccountInfo
                {
                    ProviderAccountEMail = accountSecurityInfo.UserName,
                    ProviderAccountID = accountSecurityInfo.UserName?.ToLower() + "|" + accountSecurityInfo?.ServerUrl?.ToLower(),
                    DefaultAccountDescription = AccountTypeFormatter.AccountTypeTitle(AccountType),
                };
            }

            return new ProviderAccountInfo
            {
                ProviderAccountEMail = accountSecurityInfo.UserName,
                ProviderAccountID = providerAccountID + "|" + accountSecurityInfo?.ServerUrl?.ToLower(),
                DefaultAccountDescription = AccountTypeFormatter.AccountTypeTitle(AccountType),
            };
        }
        #endregion
        
        #region Calendar List
        
        protected override async Task<ProviderCalendarList<CalendarProperties>> GetProviderCalendarList()
        {
            // Any value outside the two handled cases throws rather than returning an empty list.
            switch (AccountOptions.ServerUrlType)
            {
                case ServerUrlType.AutoDetect:
                    return await GetProviderCalendarListAutoDetect();
                case ServerUrlType.FullyQualified:
                    return await GetProviderCalendarListFullyQualified();
                default:
                    throw new ArgumentException("Unknown ServerUrlType");
            }
        }
        
        /// <summary>
        /// Lists every calendar the server reports, using each calendar's href as the calendar ID;
        /// category 8 is the same fixed default in both listing paths.
        /// </summary>
        private async Task<ProviderCalendarList<CalendarProperties>> GetProviderCalendarListAutoDetect()
        {
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);

            ProviderCalendarList<CalendarProperties> lst = new ProviderCalendarList<CalendarProperties>();
            List<CalDavServerCalendar> calendars = await calDavClient.GetCalendars();
            foreach (CalDavServerCalendar calendar in calendars)
            {
                var c = calendar.Properties;
                lst.Add(new ProviderCalendarInfo<CalendarProperties>
                {
                    CalendarID = c.HRef,
                    ProviderItem = c,
                    Name = c.Name,
                    DefaultCategoryID = 8,
                    TimezoneId = c.TimeZoneId,
                });
            }

            return lst;
        }

        /// <summary>
        /// Treats the configured server URL itself as the single calendar, so the returned list
        /// always has exactly one entry; ServerUrl must not be null because EndsWith is called on
        /// it.
        /// </summary>
        private async Task<ProviderCalendarList<CalendarProperties>> GetProviderCalendarListFullyQualified()
        {
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            
            ProviderCalendarList<CalendarProperties> lst = new ProviderCalendarList<CalendarProperties>();
            String baseUrl = mAccountSecurityInfo.ServerUrl;
            if(!baseUrl.EndsWith("/"))
            {
                // e.g. "host/cal" becomes "host/cal/" before the request, while "host/cal/" is
                // left unchanged.
                baseUrl += "/";
            }
            var calendar = (await calDavClient.GetCalendar(baseUrl)).Properties;
            lst.Add(new ProviderCalendarInfo<CalendarProperties>
            {
                CalendarID = calendar.HRef,
                ProviderItem = calendar,
                Name = calendar.Name,
                DefaultCategoryID = 8,
                TimezoneId = calendar.TimeZoneId,
            });

            return lst;
        }

        #endregion

        #region Base Synchronisation
        
        /// <summary>
        /// Taken from the application settings; a null value is passed through unchanged.
        /// </summary>
        protected override int? BackgroundSyncIntervalInMinutes => mApplicationSettings.CaldavBackgroundSyncIntervalInMinutes;
        
        #region Calendar Synchronisation

        /// <summary>
        /// Chooses the diff strategy for each call from what the server calendar reports; both
        /// strategies end in ProcessEvents with the href lists and the new state value.
        /// </summary>
        protected override async Task SyncReceiveCalendarFromProvider(TCachedCalDavBaseCalendar cachedCalDavBaseCalendar, SyncResult syncResult)
        {
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(cachedCalDavBaseCalendar.ProviderCalendarID);

            if (calDavCalendar.SupportsSyncToken)
            {
                // SyncState holds a sync token in this branch and a ctag in the other, depending
                // on which branch the calendar takes.
                string lastSyncToken = cachedCalDavBaseCalendar.SyncState;
                (List<string> addOrUpdateHrefs, List<string> deletedHrefs, string currentSyncToken) syncChanges;
                try
                {
                    syncChanges = await calDavCalendar.GetSyncChanges(lastSyncToken);
                }
                catch (AccountRequestException e)
                {
                    // The status is read from the inner HttpException here, and only 403 triggers
                    // a reset; the contacts path checks the outer exception and also resets on
                    // 412.
                    HttpException httpException = e.InnerException as HttpException;
                    if (httpException?.HasHttpStatusCode(HttpStatusCode.Forbidden) == true)
                    {
                        // sync token expired, reseting synctoken so that next time it loads from the scratch
                        UpdateCalendarSyncToken(cachedCalDavBaseCalendar, null);
                    }

                    throw;
                }

                List<EventAndModifications> allEvents = await GetAllEventsData(calDavCalendar, syncChanges.addOrUpdateHrefs);

                ProcessEvents(cachedCalDavBaseCalendar, syncResult, allEvents, syncChanges.deletedHrefs, syncChanges.currentSyncToken);
            }
            else
            {
                // An unchanged ctag means nothing is fetched or written, and SyncState keeps its
                // old value.
                string lastCtag = cachedCalDavBaseCalendar.SyncState;
                string currentCtag = await calDavCalendar.GetCalendarCTag();

                if (lastCtag != currentCtag)
                {
                    List<(string, string)> allEtags = await calDavCalendar.GetAllETags();
                    // The unit of work stays open across the awaited fetch below and is released
                    // only after ProcessEvents returns.
                    using (IUnitOfWork unitOfWork = GetUnitOfWork())
                    {
                        // Local items without an href are left out, so they are neither compared
                        // with the server nor deleted.
                        List<CachedCalDavBaseAppointment> localEvents =
                            mStorageManager.GetAllAppointments(unitOfWork, cachedCalDavBaseCalendar.CalendarID)
                                .Where(a => a.ProviderItem?.HRef != null).ToList();
                        // ToDictionary throws if two local appointments share an href.
                        Dictionary<string, CachedCalDavBaseAppointment> appointmentsDictionary =
                            localEvents.ToDictionary(a => a.ProviderItem.HRef, a => a);
                        List<string> addOrUpdateHrefs = new List<string>();
                        // e.g. server {a:e1, b:e2} against local {a:e1, c:e3} fetches only b,
                        // because a's etag matches, and the loop below marks c as deleted.
                        foreach ((string eventHref, string etag) in allEtags)
                        {
                            if (appointmentsDictionary.TryGetValue(eventHref, out var existingEvent))
                            {
                                if (existingEvent.ProviderItem.ETag != etag)
                                {
                                    addOrUpdateHrefs.Add(eventHref);
                                }
                            }
                            else
                            {
                                addOrUpdateHrefs.Add(eventHref);
                            }
                        }

                        List<string> deletedHrefs = new List<string>();
                        foreach (CachedCalDavBaseAppointment appointment in localEvents)
                        {
                            // Deletion is decided by href: a local item is removed when its href
                            // no longer appears anywhere in the server list.
                            if (allEtags.All(tuple => tuple.Item1 != appointment.ProviderItem.HRef))
                            {
                                deletedHrefs.Add(appointment.ProviderItem.HRef);
                            }
                        }


                        List<EventAndModifications> allEvents =
                            await GetAllEventsData(calDavCalendar, addOrUpdateHrefs);

                        // The current ctag becomes the stored state only inside ProcessEvents'
                        // transaction, together with the item changes.
                        ProcessEvents(cachedCalDavBaseCalendar, syncResult, allEvents, deletedHrefs, currentCtag);
                    }
                }
            }
        }

        /// <summary>
        /// Fetches the given hrefs in batches of 100, e.g. 250 hrefs make requests of 100, 100 and
        /// 50; an empty list makes no request and returns an empty list.
        /// </summary>
        private async Task<List<EventAndModifications>> GetAllEventsData(CalDavServerCalendar calDavCalendar, List<string> eventHrefs)
        {
            int batchSize = 100;
            List<EventAndModifications> allEvents = new List<EventAndModifications>();
            while (eventHrefs.Count > 0)
            {
                List<string> batch = eventHrefs.Take(batchSize).ToList();
                // Reassigning the parameter to a new list leaves the caller's list untouched.
                eventHrefs = eventHrefs.Skip(batchSize).ToList();

                List<EventAndModifications> events = await calDavCalendar.GetAllEventContent(batch);
                foreach(EventAndModifications modification in events)
                {
                    // Every fetched master and modification is stamped with this account's email
                    // before it is stored.
                    modification.Master.AccountEmail = ProviderAccountEMail;
                    foreach(Event modifiedEvent in modification.Modifications)
                    {
                        modifiedEvent.AccountEmail = ProviderAccountEMail;
                    }
                }

                allEvents.AddRange(events);
            }

            return allEvents;
        }

        /// <summary>
        /// Uses its own unit of work and transaction so the reset commits on its own, before the
        /// caller rethrows the request error.
        /// </summary>
        private void UpdateCalendarSyncToken(TCachedCalDavBaseCalendar cachedCalDavBaseCalendar, String syncToken)
        {
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    cachedCalDavBaseCalendar.SyncState = syncToken;
                    mStorageManager.UpdateCalendar(transaction, cachedCalDavBaseCalendar);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Applies deletes first, then creates or updates, then recurrence modifications, and
        /// stores the new sync state last, all in a single transaction that commits once at the
        /// end.
        /// </summary>
        private void ProcessEvents(TCachedCalDavBaseCalendar cachedCalDavBaseCalendar, SyncResult syncResult, List<EventAndModifications> addUpdateEvents, List<string> deletedHrefs, string syncToken)
        {
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (string hRef in deletedHrefs)
                    {
                        SyncReceiveAppointmentDelete(transaction, cachedCalDavBaseCalendar, hRef, syncResult);
                    }

                    foreach (EventAndModifications masterAndException in addUpdateEvents)
                    {
                        Event evt = masterAndException.Master;
                        // A cancelled master is removed locally by its href instead of being
                        // stored.
                        if (evt.Status == Statuses.Cancelled)
                        {
                            //a cancellation of meeting -> also appointment in Caldav Format
                            SyncReceiveAppointmentDelete(transaction, cachedCalDavBaseCalendar,
                                GetProviderItemID(evt), syncResult);
                            continue;
                        }

                        SyncReceiveAppointmentCreateOrUpdate(transaction, cachedCalDavBaseCalendar, evt, syncResult);

                        if (masterAndException.Modifications.Count > 0)
                        {
                            // Looked up again after the upsert so the modifications are applied to
                            // the stored appointment; if no appointment is found, the
                            // modifications are skipped.
                            CachedCalDavBaseAppointment cachedAppointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedCalDavBaseCalendar.CalendarID, masterAndException.Master.GetID());
                            if (cachedAppointment != null)
                            {
                                cachedAppointment.UpdateModifiedOrDeletedOccurrences(masterAndException.Modifications);
                                
                                UpdateAppointmentAndExpanded(transaction, cachedAppointment);

                                // Modified appointments are also recorded in the sync result's
                                // update range.
                                syncResult.UpdateRange.AddAppointment(cachedAppointment);
                            }
                        }
                    }

                    // Written in the same transaction as the item changes, so the token is
                    // committed together with them.
                    cachedCalDavBaseCalendar.SyncState = syncToken;
                    mStorageManager.UpdateCalendar(transaction, cachedCalDavBaseCalendar);

                    transaction.Commit();
                }
            }
        }

        protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
        {
            SetRecurrenceInfoExactDate(recurrenceInfo, true);
        }

        #endregion

        #region Contacts Synchronisation
        /// <summary>
        /// Syncs only the first address book the server lists, and only when birthdays from
        /// contacts is enabled.
        /// </summary>
        protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
        {
            if (mSupportedFeatures.BirthdaysFromContacts)
            {
                CardDavServer cardDavClient = await GetCardDavClient(mAccountSecurityInfo);

                List<CardDavServerAddressbook> addressbooks = await cardDavClient.GetAddressbooks();
                CardDavServerAddressbook addressbook = addressbooks.FirstOrDefault();
                if (addressbook != null)
                {
                    // Contacts use one account-wide sync state rather than one per calendar.
                    string lastSyncToken = LastContactsSyncState;
                    (List<string> addOrUpdateHrefs, List<string> deletedHrefs, string currentSyncToken) syncChanges;
                    try
                    {
                        syncChanges = await addressbook.GetSyncChanges(lastSyncToken);
                    }
                    catch (AccountRequestException e)
                    {
                        if (e.HasHttpStatusCode(HttpStatusCode.Forbidden) || e.HasHttpStatusCode(HttpStatusCode.PreconditionFailed))
                        {
                            // sync token expired, reseting synctoken so that next time it loads from the scratch
                            UpdateContactsSyncToken(null);
                        }

                        throw;
                    }

                    List<VCard> allContacts = await GetAllContactsData(addressbook, syncChanges.addOrUpdateHrefs);

                    ProcessContacts(syncResult, allContacts, syncChanges.deletedHrefs, syncChanges.currentSyncToken);
                }
            }
        }

        /// <summary>
        /// Same 100-item batching as GetAllEventsData, but the fetched cards are not stamped with
        /// the account email.
        /// </summary>
        private async Task<List<VCard>> GetAllContactsData(CardDavServerAddressbook cardDavServerAddressbook, List<string> eventHrefs)
        {
            int batchSize = 100;
            List<VCard> allEvents = new List<VCard>();
            while (eventHrefs.Count > 0)
            {
                List<string> batch = eventHrefs.Take(batchSize).ToList();
                eventHrefs = eventHrefs.Skip(batchSize).ToList();

                List<VCard> events = await cardDavServerAddressbook.GetAllContactContent(batch);

                allEvents.AddRange(events);
            }

            return allEvents;
        }

        /// <summary>
        /// Own transaction so that a token reset commits before the request error is rethrown.
        /// </summary>
        private void UpdateContactsSyncToken(String syncToken)
        {
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    UpdateLastContactsSyncState(transaction, syncToken);
                    transaction.Commit();
                }
            }
        }

        /// <summary>
        /// Deletes first, then creates or updates, then the new contacts sync state, committed
        /// together.
        /// </summary>
        private void ProcessContacts(SyncResult syncResult, List<VCard> addUpdateContacts, List<string> deletedHrefs, string syncToken)
        {
            using (IUnitOfWork unitOfWork = GetUnitOfWork())
            {
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (string hRef in deletedHrefs)
                    {
                        SyncReceiveContactDelete(transaction, hRef, syncResult);
                    }

                    foreach (VCard evt in addUpdateContacts)
                    {
                        SyncReceiveContactCreateOrUpdate(transaction, evt, syncResult);
                    }
                    UpdateLastContactsSyncState(transaction, syncToken);
                    transaction.Commit();
                }
            }
        }
        #endregion
        #endregion

        #region Item Synchronisation
        #region Send

        /// <summary>
        /// Appointment.Calendar must be a CachedCalDavBaseCalendar, since the `as` cast yields null
        /// otherwise and the next lookup would fail.
        /// </summary>
        protected override async Task<Event> SyncSendAppointmentAddToProvider(CachedCalDavBaseAppointment appointment)
        {
            CachedCalDavBaseCalendar calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(calendar.ProviderCalendarID);

            // A new provider item is built for this account and wrapped as a master with no
            // modifications; the server's created event is returned.
            Event newEvent = appointment.CreateNewProviderItem(ProviderAccountEMail);
            EventAndModifications evm = new EventAndModifications
            {
                Master = newEvent
            };
            var createdEvent = await calDavCalendar.Add(newEvent, evm, AccountOptions.WriteTimeZones);

            return createdEvent;
        }

        protected override async Task<Event> SyncSendAppointmentUpdateToProvider(CachedCalDavBaseAppointment appointment)
        {
            CachedCalDavBaseCalendar calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(calendar.ProviderCalendarID);

            EventAndModifications evm = appointment.CreateClonedEvent();

            // An attendee who is not the organizer changes only the RSVP status; otherwise all
            // edited fields are patched onto the cloned master.
            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
                appointment.PatchRsvpStatus(evm.Master, appointment.RsvpStatus);
            }
            else
            {
                appointment.PatchEventWithNewFields(evm.Master);
            }
            var updatedEvent = await calDavCalendar.Update(evm.Master, evm, AccountOptions.WriteTimeZones);
            return updatedEvent;
        }

        protected override async Task SyncSendAppointmentDeleteFromProvider(CachedCalDavBaseAppointment appointment)
        {
            CachedCalDavBaseCalendar calendar = appointment.Calendar as CachedCalDavBaseCalendar;

            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(calendar.ProviderCalendarID);

            try
            {
                await calDavCalendar.Delete(appointment.ProviderItem);
            }
            catch (AccountRequestException e)
            {
                // A 404 is swallowed, so deleting an item that is already gone from the server
                // counts as success.
                if (!e.HasHttpStatusCode(HttpStatusCode.NotFound))
                {
                    throw;
                }
            }

        }

        protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(
            CachedCalDavBaseAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            CachedCalDavBaseCalendar calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(calendar.ProviderCalendarID);

            EventAndModifications allEventData = appointment.CreateClonedEvent();
            // Recurrence ID is the occurrence's original start, in the event's start time zone or,
            // if that is missing, the calendar's time zone.
            CalendarDateTime recurrenceID = appointmentOccurrenceFields.OriginalStartDateTime.ToCalendarDateTime(appointment?.ProviderItem?.Start?.TimeZone ?? calendar.TimeZoneId);
            Event modificationEvent = allEventData.Modifications.FirstOrDefault(m => m.RecurrenceID == recurrenceID);
            if (modificationEvent == null)
            {
                // With no modification yet for that occurrence, one is cloned from the master with
                // its recurrence rules, EXDATEs and RDATEs cleared, so it describes only one
                // instance.
                modificationEvent = appointment.ProviderItem.Clone();
                modificationEvent.Recurrences.Clear();
                // One below the master's sequence, e.g. a master at 3 gives a new modification at
                // 2.
                modificationEvent.Sequence = appointment.ProviderItem.Sequence - 1;
                modificationEvent.ExDates = new CalendarDateTimes();
                modificationEvent.RDates = new CalendarDateTimes();
                modificationEvent.RecurrenceID = recurrenceID;

                allEventData.Modifications.Add(modificationEvent);
            }

            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
                appointment.PatchRsvpStatus(modificationEvent, appointmentOccurrenceFields.RsvpStatus);
            }
            else
            {
                appointment.PatchEventWithNewFields(modificationEvent, appointmentOccurrenceFields);
            }
            // Modifications whose recurrence ID is listed in the master's EXDATEs are dropped
            // before the whole series is sent, with the patched modification as the target item.
            allEventData.Modifications = allEventData.Modifications.Where(m => !allEventData.Master.ExDates.TZDateTimes.Any(exd => exd == m.RecurrenceID)).ToList();
            await calDavCalendar.Update(modificationEvent, allEventData, AccountOptions.WriteTimeZones);
        }

        protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedCalDavBaseAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            CachedCalDavBaseCalendar calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            
            CalDavServer calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await calDavClient.GetCalendar(calendar.ProviderCalendarID);

            EventAndModifications allEventData = appointment.CreateClonedEvent();
            // The occurrence is removed by adding its original start as an EXDATE on the master.
            CalendarDateTime recurrenceID = appointmentOccurrenceFields.OriginalStartDateTime.ToCalendarDateTime(appointment?.ProviderItem?.Start?.TimeZone ?? calendar.TimeZoneId);
            allEventData.Master.ExDates.Add(recurrenceID);
            // Any modification for the excluded occurrence is dropped in the same pass, and the
            // master is sent together with the remaining modifications.
            allEventData.Modifications = allEventData.Modifications.Where(m => !allEventData.Master.ExDates.TZDateTimes.Any(exd => exd == m.RecurrenceID)).ToList();
            await calDavCalendar.Update(allEventData.Master, allEventData, AccountOptions.WriteTimeZones);
        }
        #endregion
        /// <summary>
        /// An event's provider ID is its href, which is null for a null event.
        /// </summary>
        public override string GetProviderItemID(Event item)
        {
            return item.GetID();
        }

        /// <summary>
        /// Last modification time as an RFC 3339 string, or null when it is not set.
        /// </summary>
        public override string GetProviderItemLastUpdated(Event item)
        {
            return item.GetLastUpdated();
        }
        #region Receive

        /// <summary>
        /// A contact's provider ID is its href.
        /// </summary>
        public override string GetProviderItemID(VCard item)
        {
            return item.HRef;
        }

        /// <summary>
        /// Contacts never report a last-updated value.
        /// </summary>
        public override string GetProviderItemLastUpdated(VCard item)
        {
            return null;
        }
        #endregion

        #endregion

        #region Push Notifications
        /// <summary>
        /// No push subscription is made; the method completes at once for every calendar.
        /// </summary>
        protected override async Task SubscribeCalendarNotificationsProvider(TCachedCalDavBaseCalendar cachedCalDavBaseCalendar)
        {
            return;
        }
        #endregion
    }

    /// <summary>
    /// Null-tolerant helpers that give null instead of throwing for a missing event or a missing
    /// timestamp.
    /// </summary>
    public static class CalendarItemTypeExtensions
    {
        public static string GetID(this Event evt)
        {
            if (evt == null)
            {
                return null;
            }

            return evt.HRef;
        }

        public static string GetLastUpdated(this Event evt)
        {
            if (evt != null)
            {
                if (evt.LastModified != null)
                {
                    return evt.LastModified.Value.ToRfc3339String();
                }
            }

            return null;
        }
    }
}
