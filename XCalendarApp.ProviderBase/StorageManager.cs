/*
 * Converts between stored database rows and the generic cached calendar, appointment and contact
 * objects for a single account, whose ID is fixed at construction. Read methods take a UnitOfWork
 * from the caller. Write methods take a Transaction and act through its UnitOfWork, so several
 * calls can share one commit scope. GetAccount and UpdateAccountSecurityInfo instead open a
 * UnitOfWork of their own. Provider-specific payloads are kept as XML and account security info as
 * JSON, and reads rebuild objects through RestoreFromDatabase or NewFromDatabase. Expanded
 * calendar-item rows (CIExpanded) are kept beside the source rows, and the delete methods remove
 * them before the rows they came from.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Serialization;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.ProviderBase {
    public class StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData>
        where TCachedCalendar : CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
        where TCachedAppointment : CachedAppointment<TProviderAppointmentItem>, new()
        where TCachedContacts : CachedContacts<TCachedContact, TProviderContactItem>, new()
        where TCachedContact : CachedContact<TProviderContactItem>, new()
        where TAppointmentDbData : AppointmentDbData<TProviderAppointmentItem>, new() {
        /// <summary>
        /// Account this manager serves. It filters the account-scoped queries and is written as
        /// AccountID on every new calendar, appointment and contact row. Lookups by row ID
        /// (Calendars.Get, AppointmentItems.Get, ContactItems.Get) are called without it.
        /// </summary>
        private Guid mAccountID;

        public StorageManager(Guid accountID) {
            mAccountID = accountID;
        }

        // ---------------------------------------------
        // Account

        public AccountEntity GetAccount() {
            using (UnitOfWork unitOfWork = new UnitOfWork(true, false, "GetAccount"))
            {
                // Returns whatever Accounts.Get yields for this account. The parameterless
                // GetAccountSecurityInfo dereferences that result without a null check, so it
                // needs the account row to exist.
                return unitOfWork.Accounts.Get(mAccountID);
            }
        }

        public void AddAccount(Transaction transaction, AccountEntity accountEntity) {
            transaction.UnitOfWork.Accounts.Insert(accountEntity);
        }

        public void UpdateAccount(Transaction transaction, AccountEntity accountEntity) {
            transaction.UnitOfWork.Accounts.Update(accountEntity);
        }

        /// <summary>
        /// Works only on the in-memory entity and does not touch the database.
        /// </summary>
        public AccountSecurityInfo GetAccountSecurityInfo(AccountEntity accountEntity) {
            return accountEntity.AccountSecurityInfoDATA.DecodeJson<AccountSecurityInfo>();
        }

        /// <summary>
        /// Changes only the in-memory JSON column; the row is written once the entity is passed to
        /// UpdateAccount.
        /// </summary>
        public void SetAccountSecurityInfo(AccountEntity accountEntity, AccountSecurityInfo newAccountSecurityInfo) {
            accountEntity.AccountSecurityInfoDATA = newAccountSecurityInfo.EncodeJson();
        }

        /// <summary>
        /// Loads the account through GetAccount, which uses its own UnitOfWork rather than any
        /// caller's.
        /// </summary>
        public AccountSecurityInfo GetAccountSecurityInfo() {
            return GetAccount().AccountSecurityInfoDATA.DecodeJson<AccountSecurityInfo>();
        }

        public void UpdateAccountSecurityInfo(Transaction transaction, AccountSecurityInfo newAccountSecurityInfo) {
            // Reads, changes and writes the account through a UnitOfWork created here, not through
            // transaction.UnitOfWork. The loaded entity is used without a null check.
            using (UnitOfWork unitOfWork = new UnitOfWork(false, false, "UpdateAccountSecurityInfo"))
            {
                AccountEntity accountEntity = unitOfWork.Accounts.Get(mAccountID);
                accountEntity.AccountSecurityInfoDATA = newAccountSecurityInfo.EncodeJson();
                unitOfWork.Accounts.Update(accountEntity);
            }
        }

        // ---------------------------------------------
        // Calendar

        public List<TCachedCalendar> GetCalendars(UnitOfWork unitOfWork) {
            // Returns every calendar row belonging to this account, each rebuilt as a cached
            // calendar.
            List<CalendarEntity> calendarEntities = unitOfWork.Calendars.GetAll(mAccountID);
            return EntitiesToCached(calendarEntities);
        }

        public TCachedCalendar GetCalendar(UnitOfWork unitOfWork, Guid calendarID) {
            CalendarEntity calendarEntity = unitOfWork.Calendars.Get(calendarID);
            // A missing row returns null; TCachedCalendar is constrained to a class, so default is
            // null. Entities2Cached caches and passes on that null.
            if (calendarEntity == null) return default(TCachedCalendar);
            List<CalendarEntity> lstCalendarEntity = new List<CalendarEntity> { calendarEntity };
            // Wraps the one entity in a list so the same conversion as GetCalendars applies; that
            // list yields exactly one result.
            return EntitiesToCached(lstCalendarEntity).FirstOrDefault();
        }

        public List<TCachedCalendar> EntitiesToCached(List<CalendarEntity> calendarEntities) {
            List<TCachedCalendar> cachedCalendars = new List<TCachedCalendar>();
            foreach (CalendarEntity entity in calendarEntities)
            {
                // The provider calendar object is stored as XML in ProviderCalendarItemDATA. It is
                // deserialized first so that RestoreFromDatabase receives both the row columns and
                // the provider object.
                TProviderCalendarItem calendar = entity.ProviderCalendarItemDATA.DeserializeXml<TProviderCalendarItem>();
                TCachedCalendar cachedCalendar = new TCachedCalendar();
                cachedCalendar.RestoreFromDatabase(entity, calendar);
                cachedCalendars.Add(cachedCalendar);
            }
            return cachedCalendars;
        }

        public void AddNewCalendar(Transaction transaction, TCachedCalendar calendar) {
            // A new row always starts with SyncState null; only UpdateCalendar copies the
            // calendar's SyncState. The notification-subscription columns and HideOnWidget are
            // also left unset here and are first written by UpdateCalendar.
            CalendarEntity calendarEntity = new CalendarEntity() {
                AccountID = mAccountID,
                CalendarID = calendar.CalendarID,
                ProviderCalendarID = calendar.ProviderCalendarID,
                CategoryID = calendar.CategoryID,
                Display = calendar.Display,
                LastReceiveAttempt = calendar.LastReceiveAttempt,
                Name = calendar.Name,
                SyncState = null,
                TimeZoneID = calendar.TimeZoneId
            };
            calendarEntity.ProviderCalendarItemDATA = calendar.ProviderCalendarItem.SerializeXml();
            transaction.UnitOfWork.Calendars.Insert(calendarEntity);
        }

        public void UpdateCalendar(Transaction transaction, TCachedCalendar calendar) {
            // Loads the stored row and overwrites its mutable columns. AccountID, CalendarID and
            // ProviderCalendarID keep their stored values. The row must exist, because the result
            // of Get is used without a null check.
            CalendarEntity calendarEntity = transaction.UnitOfWork.Calendars.Get(calendar.CalendarID);
            calendarEntity.CategoryID = calendar.CategoryID;
            calendarEntity.Display = calendar.Display;
            calendarEntity.LastReceiveAttempt = calendar.LastReceiveAttempt;
            calendarEntity.Name = calendar.Name;
            calendarEntity.SyncState = calendar.SyncState;
            calendarEntity.TimeZoneID = calendar.TimeZoneId;
            calendarEntity.ProviderCalendarItemDATA = calendar.ProviderCalendarItem.SerializeXml();
            calendarEntity.NextNotificationSubscriptionDateTime = calendar.NextNotificationSubscriptionDateTime;
            calendarEntity.NotificationSubscriptionErrorCount = calendar.NotificationSubscriptionErrorCount;
            calendarEntity.HideOnWidget = calendar.HideOnWidget;
            calendarEntity.NotificationSubscriptionProviderID = calendar.NotificationSubscriptionProviderID;
            transaction.UnitOfWork.Calendars.Update(calendarEntity);
        }

        /// <summary>
        /// Read-modify-write for callers that change only some columns: updateAction edits the
        /// loaded entity in place, then the whole entity is written back.
        /// </summary>
        public void UpdateCalendarDetails(Transaction transaction, Guid calendarID, Action<CalendarEntity> updateAction) {
            CalendarEntity calendarEntity = transaction.UnitOfWork.Calendars.Get(calendarID);
            updateAction(calendarEntity);
            transaction.UnitOfWork.Calendars.Update(calendarEntity);
        }



        /// <summary>
        /// Removes the expanded rows first, then the calendar's appointments, then the calendar
        /// row. All three steps run in the caller's transaction, so they commit or roll back
        /// together.
        /// </summary>
        internal void DeleteCalendar(Transaction transaction, Guid calendarID) {
            transaction.UnitOfWork.CIExpanded.DeleteForCalendar(calendarID);
            transaction.UnitOfWork.AppointmentItems.DeleteForCalendar(calendarID);
            transaction.UnitOfWork.Calendars.Delete(calendarID);
        }

        // ---------------------------------------------
        // Account

        internal void DeleteAccount(Transaction transaction, Guid accountID) {
            // Removes contact-related expanded rows and the account's contacts before the account
            // row. Calendars and appointments are not deleted here. The accountID parameter is
            // used rather than mAccountID.
            transaction.UnitOfWork.CIExpanded.DeleteContactsForAccount(accountID);
            transaction.UnitOfWork.ContactItems.DeleteForAccount(accountID);
            transaction.UnitOfWork.Accounts.Delete(accountID);
        }

        // ---------------------------------------------
        // CalendarCategory

        public List<int> GetUsedCategories(UnitOfWork unitOfWork) {
            // Category IDs are taken from the expanded-item table, not from calendars or
            // appointments.
            return unitOfWork.CIExpanded.GetUsedCategories();
        }

        // ---------------------------------------------
        // Appointment

        public List<TCachedAppointment> GetAppointmentsInRange(UnitOfWork unitOfWork, UtcDateTime startRange, UtcDateTime endRange) {
            // Range query across all of this account's calendars. Each entity is then rebuilt with
            // its owning calendar attached.
            List<AppointmentItemEntity> lstAppointmentEntities = unitOfWork.AppointmentItems.GetList(mAccountID, startRange, endRange);
            return Entities2Cached(unitOfWork, lstAppointmentEntities);
        }

        public List<TCachedAppointment> GetAppointmentsInRange(UnitOfWork unitOfWork, Guid calendarID, UtcDateTime startRange, UtcDateTime endRange) {
            List<AppointmentItemEntity> lstAppointmentEntities = unitOfWork.AppointmentItems.GetList(mAccountID, calendarID, startRange, endRange);
            return Entities2Cached(unitOfWork, lstAppointmentEntities);
        }

        /// <summary>
        /// Selection of appointments that need syncing is made by GetListToSync; this method only
        /// converts the result.
        /// </summary>
        public List<TCachedAppointment> GetAppointmentsToSync(UnitOfWork unitOfWork, Guid calendarID) {
            List<AppointmentItemEntity> lstAppointmentEntities = unitOfWork.AppointmentItems.GetListToSync(mAccountID, calendarID);
            return Entities2Cached(unitOfWork, lstAppointmentEntities);
        }

        public List<TCachedAppointment> GetAppointmentsNonHistoric(UnitOfWork unitOfWork, Guid calendarID, UtcDateTime historyUpdateDateTime) {
            // Filters by historyUpdateDateTime inside AppointmentItems.GetList; only the
            // conversion to cached objects happens here.
            List<AppointmentItemEntity> lstAppointmentEntities = unitOfWork.AppointmentItems.GetList(mAccountID, calendarID, historyUpdateDateTime);
            return Entities2Cached(unitOfWork, lstAppointmentEntities);
        }

        public List<TCachedAppointment> GetAllAppointments(UnitOfWork unitOfWork, Guid calendarID) {
            List<AppointmentItemEntity> lstAppointmentEntities = unitOfWork.AppointmentItems.GetList(mAccountID, calendarID);
            return Entities2Cached(unitOfWork, lstAppointmentEntities);
        }

        public TCachedAppointment GetAppointment(UnitOfWork unitOfWOrk, UniqueModelID uniqueModelID) {
            // A missing row returns null. Otherwise the one-element list makes Entities2Cached
            // return exactly one appointment, so First always finds it.
            AppointmentItemEntity itemEntity = unitOfWOrk.AppointmentItems.Get(uniqueModelID.ID);
            if (itemEntity == null) return default(TCachedAppointment);
            List<AppointmentItemEntity> lstAppointmentEntities = new List<AppointmentItemEntity> { itemEntity };
            return Entities2Cached(unitOfWOrk, lstAppointmentEntities).First();
        }

        public TCachedAppointment GetAppointmentByProviderID(UnitOfWork unitOfWork, Guid calendarID, string providerID) {
            // Scoped by account and calendar, so the same providerID in another calendar is not
            // matched.
            AppointmentItemEntity itemEntity = unitOfWork.AppointmentItems.GetByProviderID(mAccountID, calendarID, providerID);
            if (itemEntity == null) return default(TCachedAppointment);
            List<AppointmentItemEntity> lstAppointmentEntities = new List<AppointmentItemEntity> { itemEntity };
            return Entities2Cached(unitOfWork, lstAppointmentEntities).First();
        }

        private AppointmentItemEntity AppointmentToEntity(TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated) {
            // The stored EndDateTime covers the whole series for recurrences. Example: a recurring
            // appointment with RecurrenceEndDate null is stored with TZDateTime.MaxValue. A
            // recurring appointment ending on a set date stores that date. A single appointment
            // stores its own EndDateTime.
            TZDateTime endDateTime = appointment.IsRecurrence ? (appointment.RecurrenceEndDate ?? TZDateTime.MaxValue) : appointment.EndDateTime;
            // Columns hold the values used for queries and display. OrganizerName falls back from
            // display name to email address, and is null without an organizer. With IsOptional
            // set, RespondUrl is null and RsvpStatus is kept. With only Rsvp set, both the Url and
            // RsvpStatus are kept. With neither flag, RsvpStatus becomes None.
            AppointmentItemEntity appointmentEntity = new AppointmentItemEntity() {
                AppointmentItemID = appointment.UniqueModelID.ID,
                AccountID = mAccountID,
                CalendarID = appointment.Calendar.CalendarID,
                StartDateTime = appointment.StartDateTime,
                EndDateTime = endDateTime,
                SyncOperation = appointment.SyncOperation,
                SyncStatus = appointment.SyncStatus,
                SyncStatusMessage = appointment.SyncStatusMessage,
                ProviderItemID = providerItemID,
                ProviderItemLastUpdated = providerItemLastUpdated,
                ToBeModifiedOrDeletedOccurencesCount = appointment.ToBeModifiedOrDeletedOccurences == null ? 0 : appointment.ToBeModifiedOrDeletedOccurences.Count,
                Subject = appointment.Subject,
                Location = appointment.Location,
                OrganizerName = appointment.Organizer != null ? appointment.Organizer.DisplayName ?? appointment.Organizer.EmailAddress : null,
                RespondUrl = appointment.Enabled.IsSet(AppointmentSupportedType.IsOptional) ? null : appointment.Url,
                RsvpStatus = appointment.Enabled.IsSet(AppointmentSupportedType.IsOptional) || appointment.Enabled.IsSet(AppointmentSupportedType.Rsvp) ? appointment.RsvpStatus : RsvpType.None,
                IsRecurrence = appointment.IsRecurrence
            };

            // State that has no column of its own goes into one XML blob. Entities2Cached
            // deserializes the same five members and passes them back to RestoreFromDatabase, so a
            // member added here must be added there too.
            TAppointmentDbData data = new TAppointmentDbData {
                ProviderItem = appointment.ProviderItem,
                AddedOrUpdatedFieldValues = appointment.mAddedOrUpdatedFieldValues,
                ToBeModifiedOrDeletedOccurences = appointment.ToBeModifiedOrDeletedOccurences,
                ModifiedOrDeletedOccurences = appointment.ModifiedOrDeletedOccurences,
                Occurences = appointment.Occurences
            };
            appointmentEntity.ProviderDATA = data.SerializeXml();
            return appointmentEntity;
        }

        public void AddAppointment(Transaction transaction, TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated) {
            // Builds the row from the appointment alone; the provider ID and its last-updated
            // marker come from the caller.
            AppointmentItemEntity appointmentEntity = AppointmentToEntity(appointment, providerItemID, providerItemLastUpdated);
            transaction.UnitOfWork.AppointmentItems.Insert(appointmentEntity);
        }

        public void UpdateAppointment(Transaction transaction, TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated) {
            // Builds a fresh entity instead of loading the stored row. Every column, including the
            // XML blob, is therefore replaced with what AppointmentToEntity produces.
            AppointmentItemEntity appointmentEntity = AppointmentToEntity(appointment, providerItemID, providerItemLastUpdated);
            transaction.UnitOfWork.AppointmentItems.Update(appointmentEntity);
        }

        internal void DeleteAppointment(Transaction transaction, TCachedAppointment oldAppointment) {
            // Deletes only the appointment row. Its expanded rows are removed separately through
            // DeleteExpandedItems.
            transaction.UnitOfWork.AppointmentItems.Delete(oldAppointment.UniqueModelID.ID);
        }

        private List<TCachedAppointment> Entities2Cached(UnitOfWork unitOfWork, List<AppointmentItemEntity> lstAppointmentEntities) {
            // Per-call cache of calendars, so each calendar is loaded once per batch. Example: 50
            // appointments spread over 2 calendars cause 2 GetCalendar calls and 48 dictionary
            // hits. Appointments sharing a calendar ID receive the same cached calendar instance.
            Dictionary<Guid, TCachedCalendar> dicCalendars = new Dictionary<Guid, TCachedCalendar>();
            List<TCachedAppointment> lstAppointments = new List<TCachedAppointment>();
            foreach (AppointmentItemEntity entity in lstAppointmentEntities)
            {
                TCachedAppointment calendarItem = new TCachedAppointment();
                // Deserialized before the calendar lookup. The blob must have been written as
                // TAppointmentDbData by AppointmentToEntity.
                TAppointmentDbData data = entity.ProviderDATA.DeserializeXml<TAppointmentDbData>();
                if (!dicCalendars.ContainsKey(entity.CalendarID))
                {
                    TCachedCalendar calendar = GetCalendar(unitOfWork, entity.CalendarID);
                    dicCalendars.Add(entity.CalendarID, calendar);
                }
                TCachedCalendar cachedCalendar = dicCalendars[entity.CalendarID];
                // entity.AccountID from the row is passed on, not mAccountID.
                calendarItem.RestoreFromDatabase(entity, data.ProviderItem, data.AddedOrUpdatedFieldValues, data.ToBeModifiedOrDeletedOccurences, data.ModifiedOrDeletedOccurences, data.Occurences, entity.AccountID, cachedCalendar);
                lstAppointments.Add(calendarItem);
            }
            return lstAppointments;
        }

        // ---------------------------------------------
        // Calendar Items Expantion

        public IExpansionRange GetExpandedCurrentRange(UnitOfWork unitOfWork) {
            // The stored expansion settings row serves as the current expanded range.
            return unitOfWork.CIExpandedSettings.Get();
        }

        public void DeleteExpandedItems(Transaction transaction, Guid calendarItemID) {
            // Removes the expanded rows generated from one calendar item, by that item's ID.
            transaction.UnitOfWork.CIExpanded.DeleteForCalendarItem(calendarItemID);
        }

        public void DeleteExpandedForCalendar(Transaction transaction, Guid calendarID) {
            transaction.UnitOfWork.CIExpanded.DeleteForCalendar(calendarID);
        }

        public void DeleteExpandedForContacts(Transaction transaction, Guid accountID) {
            transaction.UnitOfWork.CIExpanded.DeleteContactsForAccount(accountID);
        }

        public void AddCIExpanded(Transaction transaction, Birthday birthday) {
            // Birthdays pass their own start and end times into the shared builder.
            AddCIExpanded(transaction, birthday, birthday.StartDateTime, birthday.EndDateTime);
        }

        public void AddCIExpanded(Transaction transaction, IAppointment appointment) {
            // Appointments pass their own StartDateTime and EndDateTime. Unlike
            // AppointmentToEntity, this does not swap in a recurrence end.
            AddCIExpanded(transaction, appointment, appointment.StartDateTime, appointment.EndDateTime);
        }

        private void AddCIExpanded(Transaction transaction, ICalendarItem calendarItem, TZDateTime tzStartDateTime, TZDateTime tzEndDateTime) {
            // Copies the display fields shared by all calendar items. UniqueModelID is stored as
            // well as its ID, which is what the existence checks below look up.
            CIExpandedDataEntity cIExpandedEntity = new CIExpandedDataEntity() {
                CalendarItemId = calendarItem.UniqueModelID.ID,
                CalendarItemType = calendarItem.CalendarItemType,
                CategoryID = calendarItem.CategoryID,
                IsAllDay = calendarItem.IsAllDay,
                Location = calendarItem.Location,
                ReminderMinutesBeforeStart = calendarItem.ReminderMinutesBeforeStart,
                RsvpStatus = calendarItem.RsvpStatus,
                Subject = calendarItem.Subject,
                UniqueModelID = calendarItem.UniqueModelID,
            };
            // Times are set through SetTimes from the time-zone-aware values rather than as plain
            // properties.
            cIExpandedEntity.SetTimes(tzStartDateTime, tzEndDateTime);
            // Inserts without checking for an existing row; the AddIfNotExists overloads add that
            // check.
            transaction.UnitOfWork.CIExpanded.Insert(cIExpandedEntity);
        }

        public void AddIfNotExistsCIExpanded(Transaction transaction, IAppointment appointment) {
            // Looks up by the string form of UniqueModelID. At most one expanded row is added per
            // item through this path, even if it is called repeatedly within a transaction.
            CIExpandedDataEntity existingEntity = transaction.UnitOfWork.CIExpanded.GetByUniqueModelID(appointment.UniqueModelID.ToString());
            if (existingEntity == null) AddCIExpanded(transaction, appointment);
        }

        public void AddIfNotExistsCIExpanded(Transaction transaction, Birthday birthday) {
            // Same existence check as the appointment overload, keyed on the birthday's
            // UniqueModelID string.
            CIExpandedDataEntity existingEntity = transaction.UnitOfWork.CIExpanded.GetByUniqueModelID(birthday.UniqueModelID.ToString());
            if (existingEntity == null) AddCIExpanded(transaction, birthday);
        }

        // --------
        // Contacts

        public List<TCachedContact> GetContacts(UnitOfWork unitOfWork) {
            // Loads every contact for this account; the conversion loop does the same work as
            // EntityToCached.
            List<ContactItemEntity> lstItems = unitOfWork.ContactItems.GetList(mAccountID);
            List<TCachedContact> lstCachedItems = new List<TCachedContact>();
            foreach (ContactItemEntity entity in lstItems)
            {
                TCachedContact item = new TCachedContact();
                // The provider contact is stored as XML in ProviderDATA and is deserialized before
                // NewFromDatabase restores the cached contact.
                TProviderContactItem contactItem = entity.ProviderDATA.DeserializeXml<TProviderContactItem>();
                item.NewFromDatabase(entity, contactItem);
                lstCachedItems.Add(item);
            }
            return lstCachedItems;
        }

        public TCachedContact GetContact(UnitOfWork unitOfWork, UniqueModelID uniqueModelID) {
            ContactItemEntity entity = unitOfWork.ContactItems.Get(uniqueModelID.ID);
            // A missing row returns null, since TCachedContact is constrained to a class.
            return entity != null ? EntityToCached(entity) : default(TCachedContact);
        }

        public TCachedContact GetContactByProviderID(UnitOfWork unitOfWork, string providerID) {
            ContactItemEntity entity = unitOfWork.ContactItems.GetByProviderID(mAccountID, providerID);
            // The lookup is limited to this account.
            return entity != null ? EntityToCached(entity) : default(TCachedContact);
        }

        private ContactItemEntity ContactToEntity(TCachedContact contact, string providerItemID, string providerItemLastUpdated) {
            // The row is built only from the cached contact and the caller's provider IDs; no
            // stored row is read. Name and EMail come from DisplayName and EmailAddress, and the
            // provider item is serialized to XML.
            ContactItemEntity contactEntity = new ContactItemEntity() {
                AccountID = mAccountID,
                ContactItemID = contact.UniqueModelID.ID,
                Name = contact.DisplayName,
                EMail = contact.EmailAddress,
                ProviderItemID = providerItemID,
                ProviderItemLastUpdated = providerItemLastUpdated,
                ProviderDATA = contact.ProviderItem.SerializeXml()
            };
            return contactEntity;
        }

        public void AddContact(Transaction transaction, TCachedContact contact, string providerItemID, string providerItemLastUpdated) {
            ContactItemEntity contactEntity = ContactToEntity(contact, providerItemID, providerItemLastUpdated);
            // Inserts a new row for the contact in the caller's transaction.
            transaction.UnitOfWork.ContactItems.Insert(contactEntity);
        }

        public void UpdateContact(Transaction transaction, TCachedContact contact, string providerItemID, string providerItemLastUpdated) {
            ContactItemEntity contactEntity = ContactToEntity(contact, providerItemID, providerItemLastUpdated);
            // Replaces every column of the stored row, because the entity is built fresh rather
            // than loaded.
            transaction.UnitOfWork.ContactItems.Update(contactEntity);
        }

        internal void DeleteContact(Transaction transaction, TCachedContact oldContact) {
            // Deletes only the contact row by its ID; expanded birthday rows are removed through
            // DeleteExpandedForContacts or DeleteContactsForAccount.
            transaction.UnitOfWork.ContactItems.Delete(oldContact.UniqueModelID.ID);
        }

        private TCachedContact EntityToCached(ContactItemEntity entity) {
            TCachedContact cachedContact = new TCachedContact();
            // Reverses ContactToEntity: the ProviderDATA XML becomes the provider contact again.
            TProviderContactItem contactItem = entity.ProviderDATA.DeserializeXml<TProviderContactItem>();
            cachedContact.NewFromDatabase(entity, contactItem);
            return cachedContact;
        }
        /// <summary>
        /// Same two deletes as DeleteAccount, without removing the account row. Expanded rows go
        /// first, then contacts.
        /// </summary>
        internal void DeleteContactsForAccount(Transaction transaction, Guid accountID) {
            transaction.UnitOfWork.CIExpanded.DeleteContactsForAccount(accountID);
            transaction.UnitOfWork.ContactItems.DeleteForAccount(accountID);
        }


        // -------
        // Preload

        public void Preload() {
            // Prepares the XML serializer for TAppointmentDbData ahead of first use. The calendar
            // and contact payload types are not preloaded here.
            Serializers.PreloadSerializeXml<TAppointmentDbData>();
        }
    }
}
