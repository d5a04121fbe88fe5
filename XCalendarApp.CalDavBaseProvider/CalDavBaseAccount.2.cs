/*
 * Keeps a CalDAV account's calendars, and optionally one CardDAV address book, in step between the
 * server and the local store, and sends local appointment edits back to the server. Receiving
 * works on sync tokens: GetSyncChanges returns the changed hrefs, the deleted hrefs and a new
 * token. The changed items are fetched in batches of 100, and then the changes and the new token
 * are written in one transaction. The CalDAV server object is built lazily and kept in a field
 * that CheckProviderAccountInfo resets, while a CardDAV server object is built on every call.
 * Sending edits each a cloned master event plus its modified occurrences and writes the whole set
 * back through Update, and subclasses supply the connection and the server URLs.
 */
using Dav.Client.CalDav;
using Dav.Client.CardDav;
using Dav.Client.Common;
using CalDav.iCalendar;
using CardDav.vCard;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Utilities;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.SQLite;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Net;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace XCalendarApp.CalDavBaseProvider
{
    public abstract class CalDavBaseAccount : AccountProviderBase<CachedCalDavBaseCalendar, CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContacts, CachedCalDavBaseContact, VCard, CalDavBaseAppointmentDbData>, ICalendarAccount, IAccount
    {
        public CalDavBaseAccount()
        {
            // Contact birthdays are off here, so SyncReceiveContactsFromProvider returns without
            // contacting the server unless something later sets this flag to true.
            mSupportedFeatures.BirthdaysFromContacts = false;
        }

        #region Calendar Methods

        /// <summary>
        /// Built on first use by GetCalDavClient and reused by every later calendar call, and
        /// cleared by CheckProviderAccountInfo so that a new set of credentials gets a new server
        /// object.
        /// </summary>
        private CalDavServer cachedDavServer;

        /// <summary>
        /// Once the field is set, the accountSecurityInfo passed on later calls is ignored. The
        /// connection keeps the credentials and the mCancelSync token that were current when it was
        /// first created.
        /// </summary>
        private async Task<CalDavServer> GetCalDavClient(AccountSecurityInfo accountSecurityInfo)
        {
            if (cachedDavServer == null)
            {
                IConnection davConnection = GetDavConnection(mCancelSync, accountSecurityInfo);
                cachedDavServer = await CalDavServer.Create(GetCalDavServerUrl(accountSecurityInfo), davConnection);
            }
            return cachedDavServer;
        }

        protected abstract IConnection GetDavConnection(CancellationToken cancellationToken, AccountSecurityInfo accountSecurityInfo);
        protected abstract string GetCalDavServerUrl(AccountSecurityInfo accountSecurityInfo);
        protected abstract string GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo);

        protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
        {
            // Drops any cached server so the principal lookup below runs against the credentials
            // passed in here, not those of an earlier check.
            cachedDavServer = null;
            // Fails early with the Cancelled code before any network request is made.
            if (accountSecurityInfo == null)
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Cancelled, Localizer.GetString("AuthorizationInformationMissing"));
            var calDavClient = await GetCalDavClient(accountSecurityInfo);
            var currentUserHRef = await calDavClient.GetCurrentUserPrincipal();
            // The account ID joins the principal href and the lower-cased server URL with "|", so
            // a principal "/p/1" on server URL "Host/Dav" gives "/p/1|host/dav". If ServerUrl is
            // null, the ID is the href followed by a lone "|".
            return new ProviderAccountInfo
            {
                ProviderAccountEMail = accountSecurityInfo.UserName,
                ProviderAccountID = currentUserHRef + "|" + accountSecurityInfo?.ServerUrl?.ToLower(),
                DefaultAccountDescription = AccountTypeFormatter.AccountTypeTitle(AccountType)
            };
        }

        protected override async Task<ProviderCalendarList<CalendarProperties>> GetProviderCalendarList()
        {
            var calDavClient = await GetCalDavClient(mAccountSecurityInfo);
            ProviderCalendarList<CalendarProperties> lst = new ProviderCalendarList<CalendarProperties>();
            var calendars = await calDavClient.GetCalendars();
            foreach (var calendar in calendars)
            {
                var calendarProperties = calendar.Properties;
                // The calendar's href becomes its CalendarID, and this is the ProviderCalendarID
                // that the sync and send methods later pass to GetCalendar. Every calendar gets
                // the same default category value.
                lst.Add(new ProviderCalendarInfo<CalendarProperties>
                {
                    CalendarID = calendarProperties.HRef,
                    ProviderItem = calendarProperties,
                    Name = calendarProperties.Name,
                    DefaultCategoryID = 8,
                    TimezoneId = calendarProperties.TimeZoneId
                });
            }
            return lst;
        }

        protected override async Task SyncReceiveCalendarFromProvider(CachedCalDavBaseCalendar cachedCalDavBaseCalendar, SyncResult syncResult)
        {
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(cachedCalDavBaseCalendar.ProviderCalendarID);
            var syncToken = cachedCalDavBaseCalendar.SyncState;
            (List<string> updateUris, List<string> deletedHus, string newSyncToken) syncChanges;
            List<EventAndModifications> allEventData;
            try
            {
                // The stored SyncState is passed back to the server, and the token it returns is
                // saved only by ProcessEvents, once the changes are stored.
                syncChanges = await calDavCalendar.GetSyncChanges(syncToken);
            }
            catch (AccountRequestException are)
            {
                // A Forbidden status wrapped in an HttpException clears the stored token and
                // commits it before rethrowing, so the next sync asks for changes with a null
                // token. Any other failure leaves the token as it was.
                if (are.InnerException is HttpException httpEx && httpEx.HasHttpStatusCode(HttpStatusCode.Forbidden))
                {
                    UpdateCalendarSyncToken(cachedCalDavBaseCalendar, null);
                }
                throw;
            }

            // Only the updated hrefs need their content fetched. Deleted hrefs are passed on as
            // bare IDs.
            allEventData = await GetAllEventsData(calDavCalendar, syncChanges.updateUris);
            ProcessEvents(cachedCalDavBaseCalendar, syncResult, allEventData, syncChanges.deletedHus, syncChanges.newSyncToken);
        }

        private async Task<List<EventAndModifications>> GetAllEventsData(CalDavServerCalendar calDavCalendar, List<string> eventHrefs)
        {
            // Splits the hrefs into requests of at most 100. For example, 250 hrefs give requests
            // of 100, 100 and 50, and an empty list makes no request and returns an empty list.
            int batchSize = 100;
            var allEvents = new List<EventAndModifications>();
            while (eventHrefs.Count > 0)
            {
                var currentHrefs = eventHrefs.Take(batchSize).ToList();
                // Reassigns the local variable to a new list, so the caller's list is not changed.
                eventHrefs = eventHrefs.Skip(batchSize).ToList();
                var currentEvents = await calDavCalendar.GetAllEventContent(currentHrefs);
                // Patch events with account eMail address:
                foreach (var eventInfo in currentEvents)
                {
                    // Every fetched master and modified occurrence is stamped with the account
                    // address before it reaches the local store.
                    eventInfo.Master.AccountEmail = ProviderAccountEMail;
                    foreach (var evt in eventInfo.Modifications)
                    {
                        evt.AccountEmail = ProviderAccountEMail;
                    }
                }
                allEvents.AddRange(currentEvents);
            }
            return allEvents;
        }

        private void UpdateCalendarSyncToken(CachedCalDavBaseCalendar cachedCalDavBaseCalendar, string syncToken)
        {
            using (var unitOfWork = new UnitOfWork())
            using (var transaction = unitOfWork.StartTransaction())
            {
                // The in-memory calendar object gets the new token even before the commit runs.
                cachedCalDavBaseCalendar.SyncState = syncToken;
                mStorageManager.UpdateCalendar(transaction, cachedCalDavBaseCalendar);
                transaction.Commit();
            }
        }

        private void ProcessEvents(CachedCalDavBaseCalendar cachedCalDavBaseCalendar, SyncResult syncResult, List<EventAndModifications> addUpdateEvents, List<string> deletedHrefs, string syncToken)
        {
            using (var unitOfWork = new UnitOfWork())
            using (var transaction = unitOfWork.StartTransaction())
            {
                // Deletions are applied before additions and updates, all inside one transaction,
                // together with the token update at the end.
                foreach (var deletedHref in deletedHrefs)
                {
                    SyncReceiveAppointmentDelete(transaction, cachedCalDavBaseCalendar, deletedHref, syncResult);
                }
                foreach (var eventAndModifications in addUpdateEvents)
                {
                    var evt = eventAndModifications.Master;
                    // A master marked Cancelled is removed locally by its ID, and its modified
                    // occurrences are not processed.
                    if (evt.Status.HasValue && evt.Status.Value == Statuses.Cancelled)
                    {
                        SyncReceiveAppointmentDelete(transaction, cachedCalDavBaseCalendar, GetProviderItemID(evt), syncResult);
                    }
                    else
                    {
                        SyncReceiveAppointmentCreateOrUpdate(transaction, cachedCalDavBaseCalendar, evt, syncResult);
                        if (eventAndModifications.Modifications.Count > 0)
                        {
                            // The stored appointment is read back after the create-or-update so
                            // that the modified occurrences can be applied to it. If no stored row
                            // is found, the modifications are skipped.
                            var cachedAppointmentInDb = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedCalDavBaseCalendar.CalendarID, evt.GetID());
                            if (cachedAppointmentInDb != null)
                            {
                                // Handle the occurrences, which have been updated with the master event:
                                cachedAppointmentInDb.UpdateModifiedOrDeletedOccurrences(eventAndModifications.Modifications);
                                UpdateAppointmentAndExpanded(transaction, cachedAppointmentInDb);
                                syncResult.UpdateRange.AddAppointment(cachedAppointmentInDb);
                            }
                        }
                    }
                }

                // The new token is saved in the same transaction as the item changes. If any item
                // throws first, Commit is never reached for the token either.
                cachedCalDavBaseCalendar.SyncState = syncToken;
                mStorageManager.UpdateCalendar(transaction, cachedCalDavBaseCalendar);

                transaction.Commit();
            }
        }
        #endregion

        #region Contacts Methods

        /// <summary>
        /// Builds a new CardDAV server object and connection on every call. Unlike the CalDAV
        /// server, it is not cached.
        /// </summary>
        private async Task<CardDavServer> GetCardDavClient(AccountSecurityInfo accountSecurityInfo)
        {
            IConnection davConnection = GetDavConnection(mCancelSync, accountSecurityInfo);
            return await CardDavServer.Create(GetCardDavServerUrl(accountSecurityInfo), davConnection);
        }

        protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
        {
            if (mSupportedFeatures.BirthdaysFromContacts)
            {
                var cachedDavServer = await GetCardDavClient(mAccountSecurityInfo);
                var addressbooks = await cachedDavServer.GetAddressbooks();
                // Only the first address book the server lists is synced. With none, nothing
                // happens and LastContactsSyncState stays as it was.
                var addressbook = addressbooks.FirstOrDefault();
                if (addressbook != null)
                {
                    var syncToken = LastContactsSyncState;
                    (List<string> updateUris, List<string> deletedHus, string newSyncToken) syncChanges;
                    List<VCard> allContactData;
                    try
                    {
                        syncChanges = await addressbook.GetSyncChanges(syncToken);
                    }
                    catch (AccountRequestException are)
                    {
                        // The status is checked on the exception itself, not on an inner
                        // HttpException as in the calendar path. Both Forbidden and
                        // PreconditionFailed clear the stored token before rethrowing.
                        if (are.HasHttpStatusCode(HttpStatusCode.Forbidden) || are.HasHttpStatusCode(HttpStatusCode.PreconditionFailed))
                        {
                            UpdateContactsSyncToken(null);
                        }
                        throw;
                    }

                    allContactData = await GetAllContactsData(addressbook, syncChanges.updateUris);
                    ProcessContacts(syncResult, allContactData, syncChanges.deletedHus, syncChanges.newSyncToken);
                }
            }
        }

        private void UpdateContactsSyncToken(string syncToken)
        {
            using (var unitOfWork = new UnitOfWork())
            using (var transaction = unitOfWork.StartTransaction())
            {
                UpdateLastContactsSyncState(transaction, syncToken);
                transaction.Commit();
            }
        }

        /// <summary>
        /// Uses the same batching of 100 hrefs per request as GetAllEventsData, but the contacts
        /// are not stamped with the account address.
        /// </summary>
        private async Task<List<VCard>> GetAllContactsData(CardDavServerAddressbook cardDavServerAddressbook, List<string> eventHrefs)
        {
            int batchSize = 100;
            var allEvents = new List<VCard>();
            while (eventHrefs.Count > 0)
            {
                var currentHrefs = eventHrefs.Take(batchSize).ToList();
                eventHrefs = eventHrefs.Skip(batchSize).ToList();
                var currentContacts = await cardDavServerAddressbook.GetAllContactContent(currentHrefs);
                allEvents.AddRange(currentContacts);
            }
            return allEvents;
        }

        /// <summary>
        /// Applies deletions first, then additions and updates, and saves the new token in the same
        /// transaction.
        /// </summary>
        private void ProcessContacts(SyncResult syncResult, List<VCard> addUpdateContacts, List<string> deletedHrefs, string syncToken)
        {
            using (var unitOfWork = new UnitOfWork())
            using (var transaction = unitOfWork.StartTransaction())
            {
                foreach (var deletedHref in deletedHrefs)
                {
                    SyncReceiveContactDelete(transaction, deletedHref, syncResult);
                }
                foreach (var addUpdateContact in addUpdateContacts)
                {
                    SyncReceiveContactCreateOrUpdate(transaction, addUpdateContact, syncResult);
                }

                UpdateLastContactsSyncState(transaction, syncToken);

                transaction.Commit();
            }
        }

        #endregion

        /// <summary>
        /// Creates a fresh Event carrying the account address, wraps it as a master with no
        /// modified occurrences, and returns the Event that the server's Add gives back.
        /// </summary>
        protected override async Task<Event> SyncSendAppointmentAddToProvider(CachedCalDavBaseAppointment appointment)
        {
            var calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(calendar.ProviderCalendarID);
            var evt = appointment.CreateNewProviderItem(ProviderAccountEMail);
            var eventAndModifications = new EventAndModifications { Master = evt };
            return await calDavCalendar.Add(evt, eventAndModifications);
        }

        protected override async Task<Event> SyncSendAppointmentUpdateToProvider(CachedCalDavBaseAppointment appointment)
        {
            var calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(calendar.ProviderCalendarID);
            var allEventData = appointment.CreateClonedEvent();
            // An attendee who is not the organizer only changes the RSVP status on the cloned
            // master. Otherwise all edited fields are copied onto it.
            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
                appointment.PatchRsvpStatus(allEventData.Master, appointment.RsvpStatus);
            }
            else
            {
                appointment.PatchEventWithNewFields(allEventData.Master);
            }
            // The master is passed as the item to write, together with the full set, so modified
            // occurrences already in the clone are sent again with it.
            return await calDavCalendar.Update(allEventData.Master, allEventData);
        }

        protected override async Task SyncSendAppointmentDeleteFromProvider(CachedCalDavBaseAppointment appointment)
        {
            var calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(calendar.ProviderCalendarID);
            try
            {
                await calDavCalendar.Delete(appointment.ProviderItem);
            }
            catch (AccountRequestException are)
            {
                // A NotFound status is swallowed, so deleting an event that is already gone from
                // the server counts as done. Every other status is rethrown.
                if (!are.HasHttpStatusCode(HttpStatusCode.NotFound))
                {
                    throw;
                }
            }
        }

        protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedCalDavBaseAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            var calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(calendar.ProviderCalendarID);

            var allEventData = appointment.CreateClonedEvent();
            // The recurrence ID is the occurrence's original start in the master's start time
            // zone, falling back to the calendar's time zone when the master has none.
            var recurrenceID = CachedCalDavBaseAppointment.NewCalendarDateTime(appointmentOccurrenceFields.OriginalStartDateTime, appointment?.ProviderItem?.Start?.TimeZone ?? calendar.TimeZoneId);
            var modifiedOccurrence = allEventData.Modifications.FirstOrDefault(m => m.RecurrenceID == recurrenceID);
            // When no modification matches that recurrence ID, the master is cloned and stripped
            // of its rules, RDATEs and EXDATEs. Its sequence is set to one below the master's, and
            // the clone is added as a new modified occurrence.
            if (modifiedOccurrence == null)
            {
                // This is a new modified instance:
                modifiedOccurrence = appointment.ProviderItem.Clone();
                modifiedOccurrence.Recurrences.Clear();
                modifiedOccurrence.Sequence = appointment.ProviderItem.Sequence - 1;
                modifiedOccurrence.ExDates = new CalendarDateTimes();
                modifiedOccurrence.RDates = new CalendarDateTimes();
                modifiedOccurrence.RecurrenceID = recurrenceID;
                allEventData.Modifications.Add(modifiedOccurrence);
            }

            // The same rule applies as for a whole event: a non-organizer attendee only changes
            // the RSVP status of this occurrence.
            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
                appointment.PatchRsvpStatus(modifiedOccurrence, appointmentOccurrenceFields.RsvpStatus);
            }
            else
            {
                appointment.PatchEventWithNewFields(modifiedOccurrence, appointmentOccurrenceFields);
            }

            // Drops every modification whose recurrence ID is listed in the master's EXDATEs, so
            // occurrences deleted earlier are not sent as modified ones.
            allEventData.Modifications = allEventData.Modifications.Where(m => !allEventData.Master.ExDates.TZDateTimes.Any(exd => exd == m.RecurrenceID)).ToList();
            // The modified occurrence is the item written, and the filtered full set goes with it.
            await calDavCalendar.Update(modifiedOccurrence, allEventData);
        }

        protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedCalDavBaseAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            var calendar = appointment.Calendar as CachedCalDavBaseCalendar;
            var cachedDavServer = await GetCalDavClient(mAccountSecurityInfo);
            CalDavServerCalendar calDavCalendar = await cachedDavServer.GetCalendar(calendar.ProviderCalendarID);

            var allEventData = appointment.CreateClonedEvent();
            var recurrenceID = CachedCalDavBaseAppointment.NewCalendarDateTime(appointmentOccurrenceFields.OriginalStartDateTime, appointment?.ProviderItem?.Start?.TimeZone ?? calendar.TimeZoneId);
            // Deleting one occurrence adds its recurrence ID to the master's EXDATEs. The filter
            // below then removes any modification for that same occurrence from what is sent.
            allEventData.Master.ExDates.Add(recurrenceID);
            allEventData.Modifications = allEventData.Modifications.Where(m => !allEventData.Master.ExDates.TZDateTimes.Any(exd => exd == m.RecurrenceID)).ToList();
            await calDavCalendar.Update(allEventData.Master, allEventData);
        }

        protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
        {
            // Every recurrence passes through SetRecurrenceInfoExactDate with the flag set to
            // true, with no case-by-case choice.
            SetRecurrenceInfoExactDate(recurrenceInfo, true);
        }


        /// <summary>
        /// Events are matched to stored appointments by GetID. This is the same value ProcessEvents
        /// uses to delete cancelled masters and to look up stored appointments.
        /// </summary>
        public override string GetProviderItemID(Event item) { return item.GetID(); }

        public override string GetProviderItemLastUpdated(Event item) { return item.GetLastUpdated(); }

        /// <summary>
        /// Contacts are identified by their href, which is the form in which deleted contacts
        /// arrive from GetSyncChanges.
        /// </summary>
        public override string GetProviderItemID(VCard item) { return item.HRef; }

        /// <summary>
        /// Contacts report no last-updated value.
        /// </summary>
        public override string GetProviderItemLastUpdated(VCard item) { return null; }

        /// <summary>
        /// Subscribing to calendar notifications does nothing for this account type.
        /// </summary>
        protected override async Task SubscribeCalendarNotificationsProvider(CachedCalDavBaseCalendar cachedCalDavBaseCalendar)
        {
        }
    }
}
