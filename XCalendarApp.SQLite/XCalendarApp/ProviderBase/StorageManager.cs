/*
 * Stores one account's calendars, appointments, contacts and expanded calendar-item rows in the
 * SQLite calendar database, and rebuilds the generic cached model objects from those rows. Each
 * read turns entity rows into cached objects: it deserializes an XML blob of provider-specific
 * data and hands it, with the row, to the cached object's restore method. Each write flattens a
 * cached object into an entity and serializes its provider part back to XML. The account id set by
 * Init is shared state that scopes inserts and most queries, so Init must be called before any
 * account-scoped call. Writes go through the caller's ITransaction and reads through the caller's
 * IUnitOfWork, apart from GetAccount, which opens its own.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BraneLin.Apps.Common.Serialization;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;
using XCalendarApp.SQLite.Extensions;
using XCalendarApp.ProviderBase.Data;

namespace XCalendarApp.ProviderBase;

    /// <summary>
    /// Implements IStorageManager
    /// </summary>
    class StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem,
        TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData> :
        IStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem,
            TCachedContact, TProviderContactItem>
        where TCachedCalendar : CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
        where TCachedAppointment : CachedAppointment<TProviderAppointmentItem>, new()
        where TCachedContacts : CachedContacts<TCachedContact, TProviderContactItem>, new()
        where TCachedContact : CachedContact<TProviderContactItem>, new()
        where TAppointmentDbData : AppointmentDbData<TProviderAppointmentItem>, new()
    {
        #region Private Variables
        /// <summary>
        /// Used only to open the unit of work inside GetAccount; every other method works through
        /// the database context of the unit of work or transaction it is given.
        /// </summary>
        private readonly CalendarDatabase _calendarDatabase;
        /// <summary>
        /// Guid.Empty until Init runs. It filters account, calendar, appointment and contact
        /// queries and becomes the AccountID of every calendar, appointment and contact row built
        /// here.
        /// </summary>
        private Guid mAccountID;
        #endregion

        #region Constructor
        /// <summary>
        /// creates the instance
        /// </summary>
        public StorageManager(CalendarDatabase calendarDatabase)
        {
            // Only keeps the database; no account is bound yet, so Init must follow before
            // account-scoped calls.
            _calendarDatabase = calendarDatabase;
        }

        /// <summary>
        /// initializes the storage manager
        /// </summary>
        public void Init(Guid accountId)
        {
            // Loads nothing; it just replaces the account scope that all later calls use.
            mAccountID = accountId;
        }
        #endregion

        #region Account related
        /// <summary>
        /// Gets the account with the matching account id, returns null when not found
        /// </summary>
        /// <returns></returns>
        public AccountData GetAccount()
        {
            // Unlike the other readers, this opens its own unit of work and disposes it on return.
            // The entity is converted inside the using block, while the unit is still open.
            using (UnitOfWork unitOfWork = new UnitOfWork(_calendarDatabase, true, false, "GetAccount"))
            {
                // Looks up the account bound by Init, not an id passed by the caller.
                return unitOfWork.DbContext.Accounts.Get(mAccountID).ToAccountData();
            }
        }

        /// <summary>
        /// Stores the account object in the storage
        /// </summary>
        public void AddAccount(ITransaction transaction, AccountData accountData)
        {
            // Only queues the insert on the caller's transaction; committing is left to the
            // caller.
            var entity = accountData.ToEntity();
            transaction.ToCalendarDbContext().Accounts.Insert(entity);
        }

        /// <summary>
        /// Updates the account object in the storage
        /// </summary>
        public void UpdateAccount(ITransaction transaction, AccountData accountData)
        {
            // The whole converted entity is passed to Update, so every field mapped by ToEntity is
            // written from accountData.
            var entity = accountData.ToEntity();
            transaction.ToCalendarDbContext().Accounts.Update(entity);
        }

        #region Account Security CustomDATA
        public AccountSecurityInfo? GetAccountSecurityInfo(AccountData accountData)
        {
            // The security info lives as a JSON string inside the account data, and decoding gives
            // a nullable typed object.
            return JsonUtility.DecodeJson<AccountSecurityInfo>(accountData.AccountSecurityInfoDATA);
        }

        public void SetAccountSecurityInfo(AccountData accountData, AccountSecurityInfo newAccountSecurityInfo)
        {
            // Changes only the in-memory accountData. To persist it, the caller must then pass the
            // same object to UpdateAccount within a transaction.
            accountData.AccountSecurityInfoDATA = JsonUtility.EncodeJson(newAccountSecurityInfo);
        }
        #endregion

        #endregion

        #region Calendar Related

        /// <summary>
        /// Gets the complete calendar list
        /// </summary>
        /// <returns></returns>
        public List<TCachedCalendar> GetCalendars(IUnitOfWork unitOfWork)
        {
            // Only calendars of the account bound by Init are returned, in the order the database
            // layer gives them.
            var calendarEntities = unitOfWork.ToCalendarDbContext().Calendars.GetAll(mAccountID);
            return EntitiesToCached(calendarEntities);
        }

        /// <summary>
        /// Gets the bo with the matching calendar id, returns null when not found
        /// </summary>
        /// <param name="unitOfWork"></param>
        /// <param name="calendarID"></param>
        /// <returns></returns>
        public TCachedCalendar GetCalendar(IUnitOfWork unitOfWork, Guid calendarID)
        {
            // Looked up by calendar id alone, without the account filter used by GetCalendars.
            CalendarEntity calendarEntity = unitOfWork.ToCalendarDbContext().Calendars.Get(calendarID);
            if (calendarEntity == null)
            {
                // The null-forgiving operator keeps the declared return type non-nullable, so
                // callers such as Entities2Cached must expect null themselves.
                return null!;
            }
            // Wrapping the single row in a list reuses the same conversion path as GetCalendars;
            // the one-element result makes FirstOrDefault return that element.
            var calendarEntities = new List<CalendarEntity>
                { calendarEntity };
            return EntitiesToCached(calendarEntities).FirstOrDefault();
        }

        /// <summary>
        /// Produces exactly one cached calendar per row, in the same order as the input list.
        /// </summary>
        private List<TCachedCalendar> EntitiesToCached(List<CalendarEntity> calendarEntities)
        {
            var lstCached = new List<TCachedCalendar>();
            foreach (CalendarEntity calendarItemEntity in calendarEntities)
            {
                // The provider-specific calendar data is stored as XML in
                // ProviderCalendarItemDATA. It must be deserialized first because
                // RestoreFromDatabase takes both the row and the provider object.
                var provider = Serializers.DeserializeXml<TProviderCalendarItem>(calendarItemEntity.ProviderCalendarItemDATA);
                var cached = new TCachedCalendar();
                cached.RestoreFromDatabase(calendarItemEntity, provider);
                lstCached.Add(cached);
            }
            return lstCached;
        }

        /// <summary>
        /// Stores the calendar object in the storage
        /// </summary>
        public void AddNewCalendar(ITransaction transaction, TCachedCalendar calendar)
        {
            // Builds the row from the cached calendar, stamped with the bound account id. The
            // notification-subscription fields and HideOnWidget are not set here, so a new row
            // keeps their entity defaults until UpdateCalendar runs.
            var calendarEntity = new CalendarEntity
            {
                AccountID = mAccountID,
                CalendarID = calendar.CalendarID,
                ProviderCalendarID = calendar.ProviderCalendarID,
                CategoryID = calendar.CategoryID,
                Display = calendar.Display,
                LastReceiveAttempt = calendar.LastReceiveAttempt,
                Name = calendar.Name,
                SyncState = null /* when new there is no sync token... */,
                TimeZoneID = calendar.TimeZoneId,
            };

            // ProviderCalendarItem is asserted non-null; it is serialized so that EntitiesToCached
            // can read it back with the same type.
            calendarEntity.ProviderCalendarItemDATA = Serializers.SerializeXml(calendar.ProviderCalendarItem!);

            transaction.ToCalendarDbContext().Calendars.Insert(calendarEntity);
        }

        /// <summary>
        /// Updates the calendar object in the storage
        /// </summary>
        public void UpdateCalendar(ITransaction transaction, TCachedCalendar calendar)
        {
            // Update reads the stored row first and overwrites only the fields listed below, so
            // AccountID and ProviderCalendarID keep their stored values. Unlike AddNewCalendar,
            // SyncState is taken from the calendar.
            CalendarEntity calendarItemEntity = transaction.ToCalendarDbContext().Calendars.Get(calendar.CalendarID);
            calendarItemEntity.CategoryID = calendar.CategoryID;
            calendarItemEntity.Display = calendar.Display;
            calendarItemEntity.LastReceiveAttempt = calendar.LastReceiveAttempt;
            calendarItemEntity.Name = calendar.Name;
            calendarItemEntity.SyncState = calendar.SyncState;
            calendarItemEntity.TimeZoneID = calendar.TimeZoneId;
            calendarItemEntity.ProviderCalendarItemDATA = Serializers.SerializeXml(calendar.ProviderCalendarItem!);

            // These four fields are written only on update, never on insert.
            calendarItemEntity.NextNotificationSubscriptionDateTime = calendar.NextNotificationSubscriptionDateTime;
            calendarItemEntity.NotificationSubscriptionErrorCount = calendar.NotificationSubscriptionErrorCount;
            calendarItemEntity.HideOnWidget = calendar.HideOnWidget;
            calendarItemEntity.NotificationSubscriptionProviderID = calendar.NotificationSubscriptionProviderID;

            // The modified row read above is passed back to Update within the same transaction.
            transaction.ToCalendarDbContext().Calendars.Update(calendarItemEntity);
        }

        /// <summary>
        /// Deletes the calendar object from the storage
        /// </summary>
        public void DeleteCalendar(ITransaction transaction, Guid calendarID)
        {
            // Dependent rows go first: expanded items, then the calendar's appointments, then the
            // calendar row itself. All three run on the caller's transaction.
            transaction.ToCalendarDbContext().CIExpanded.DeleteForCalendar(calendarID);
            transaction.ToCalendarDbContext().AppointmentItems.DeleteForCalendar(calendarID);
            transaction.ToCalendarDbContext().Calendars.Delete(calendarID);
        }

        #endregion

        #region Account delete Method

        /// <summary>
        /// Uses the account id passed in rather than the one from Init. It removes expanded contact
        /// rows and contact items before the account row.
        /// </summary>
        public void DeleteAccount(ITransaction transaction, Guid accountID)
        {
            transaction.ToCalendarDbContext().CIExpanded.DeleteContactsForAccount(accountID);
            transaction.ToCalendarDbContext().ContactItems.DeleteForAccount(accountID);
            transaction.ToCalendarDbContext().Accounts.Delete(accountID);
        }

        #endregion

        #region CalendarCategory

        /// <summary>
        /// Reads the category ids in use from the expanded-item table; no account id is passed to
        /// this query.
        /// </summary>
        public List<int> GetUsedCategories(IUnitOfWork unitOfWork)
        {
            return unitOfWork.ToCalendarDbContext().CIExpanded.GetUsedCategories();
        }

        #endregion

        #region Appointment Related

        /// <summary>
        /// Gets the appointments that are in the specified range even partially
        /// </summary>
        /// <returns></returns>
        public List<TCachedAppointment> GetAppointmentsInRange(IUnitOfWork unitOfWork, UtcDateTime startRange, UtcDateTime endRange)
        {
            // Overlap with the range is decided in the database layer. Conversion needs the
            // concrete UnitOfWork because Entities2Cached looks up each appointment's calendar
            // through GetCalendar.
            var lstAppointmentEntities = unitOfWork.ToCalendarDbContext().AppointmentItems.GetList(mAccountID, startRange, endRange);
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities);
        }

        /// <summary>
        /// Gets the appointments that are in the specified range even partially
        /// </summary>
        /// <returns></returns>
        public List<TCachedAppointment> GetAppointmentsInRange(IUnitOfWork unitOfWork, Guid calendarID, UtcDateTime startRange, UtcDateTime endRange)
        {
            // Same as the overload above, but also filtered to one calendar.
            var lstAppointmentEntities = unitOfWork.ToCalendarDbContext().AppointmentItems.GetList(mAccountID, calendarID, startRange, endRange);
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities);
        }

        /// <summary>
        /// Gets the appointments of the calendar that are to be synchronized
        /// </summary>
        /// <returns></returns>
        public List<TCachedAppointment> GetAppointmentsToSync(IUnitOfWork unitOfWork, Guid calendarID)
        {
            // Which appointments count as "to sync" is decided by GetListToSync in the database
            // layer; this method only converts the rows.
            var lstAppointmentEntities = unitOfWork.ToCalendarDbContext().AppointmentItems.GetListToSync(mAccountID, calendarID);
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities);
        }

        /// <summary>
        /// Gets the appointments of the calendar that are not historic relative to the given date time
        /// </summary>
        /// <returns></returns>
        public List<TCachedAppointment> GetAppointmentsNonHistoric(IUnitOfWork unitOfWork, Guid calendarID, UtcDateTime historyUpdateDateTime)
        {
            // Passes the date to a GetList overload, which chooses the rows; conversion is the
            // same as in the other list readers.
            var lstAppointmentEntities = unitOfWork.ToCalendarDbContext().AppointmentItems.GetList(mAccountID, calendarID, historyUpdateDateTime);
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities);
        }

        /// <summary>
        /// Gets all appointments of the calendar
        /// </summary>
        /// <returns></returns>
        public List<TCachedAppointment> GetAllAppointments(IUnitOfWork unitOfWork, Guid calendarID)
        {
            // No date or sync filter: every appointment row of the calendar for the bound account.
            var lstAppointmentEntities = unitOfWork.ToCalendarDbContext().AppointmentItems.GetList(mAccountID, calendarID);
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities);
        }


        /// <summary>
        /// Gets the bo with the matching calendar item id, returns null when not found
        /// </summary>
        /// <returns></returns>
        public TCachedAppointment? GetAppointment(IUnitOfWork unitOfWOrk, UniqueModelID uniqueModelID)
        {
            // Looked up by the ID part of the UniqueModelID only, with no account or calendar
            // filter.
            var appointmentEntity = unitOfWOrk.ToCalendarDbContext().AppointmentItems.Get(uniqueModelID.ID);
            if (appointmentEntity == null)
            {
                return null;
            }

            var lstAppointmentEntities = new List<AppointmentItemEntity>
                { appointmentEntity };
            // First cannot throw here, because Entities2Cached returns one cached appointment per
            // row and the list holds exactly one.
            return Entities2Cached(unitOfWOrk.ToUnitOfWork(), lstAppointmentEntities).First();
        }


        /// <summary>
        /// Gets the bo with the matching calendar item id, returns null when not found
        /// </summary>
        /// <returns></returns>
        public TCachedAppointment? GetAppointmentByProviderID(IUnitOfWork unitOfWork, Guid calendarID, string providerID)
        {
            // Unlike GetAppointment, this lookup is narrowed by account, calendar and provider id
            // together.
            var appointmentEntity = unitOfWork.ToCalendarDbContext().AppointmentItems.GetByProviderID(mAccountID, calendarID, providerID);
            if (appointmentEntity == null)
            {
                return null;
            }

            var lstAppointmentEntities = new List<AppointmentItemEntity>
                { appointmentEntity };
            return Entities2Cached(unitOfWork.ToUnitOfWork(), lstAppointmentEntities).First();
        }

        /// <summary>
        /// Shared by insert and update, so both write the full set of columns and the full XML
        /// blob.
        /// </summary>
        private AppointmentItemEntity AppointmentToEntity(TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated)
        {
            // For a recurrence, the stored end is the series end, or TZDateTime.MaxValue when the
            // series has none, so range queries treat an open series as never ending. For example,
            // a weekly series with no RecurrenceEndDate is stored with EndDateTime = MaxValue,
            // while a single appointment stores its own EndDateTime.
            TZDateTime endDateTime = appointment.IsRecurrence
                ? appointment.RecurrenceEndDate ?? TZDateTime.MaxValue
                : appointment.EndDateTime;
            // Apart from the ids, these columns are flat copies used for queries and sorting. The
            // full appointment state is restored from ProviderDATA, not from them.
            var appointmentEntity = new AppointmentItemEntity
            {
                AppointmentItemID = appointment.UniqueModelID.ID,
                AccountID = mAccountID,
                CalendarID = appointment.Calendar.CalendarID,
                StartDateTime = appointment.StartDateTime,
                EndDateTime = endDateTime,
                SyncOperation = appointment.SyncOperation,
                SyncStatus = appointment.SyncStatus,
                SyncStatusMessage = appointment.SyncStatusMessage,
                //------------ provider fields
                ProviderItemID = providerItemID,
                ProviderItemLastUpdated = providerItemLastUpdated,
                //------------ copy compatible fields for sorting
                ToBeModifiedOrDeletedOccurencesCount = appointment.ToBeModifiedOrDeletedOccurences == null
                    ? 0
                    : appointment.ToBeModifiedOrDeletedOccurences.Count,
                Subject = appointment.Subject,
                Location = appointment.Location,
                OrganizerName = appointment.Organizer?.DisplayName ?? appointment.Organizer?.EmailAddress,
                RespondUrl = (!appointment.Enabled.IsSet(AppointmentSupportedType.Respond) && !appointment.Enabled.IsSet(AppointmentSupportedType.RespondByUrl)) ? null : appointment.Url,
                RsvpStatus = (appointment.Enabled.IsSet(AppointmentSupportedType.Respond) || appointment.Enabled.IsSet(AppointmentSupportedType.RespondByUrl)) ? appointment.RsvpStatus : RsvpType.None, // in a way to not mislead..
                IsRecurrence = appointment.IsRecurrence,
            };
            // Bundles the provider item, the pending field changes and the three occurrence
            // collections, so they round-trip as a single XML value.
            TAppointmentDbData appointmentProviderDataEntity = new TAppointmentDbData
            {
                ProviderItem = appointment.ProviderItem,
                AddedOrUpdatedFieldValues = appointment.mAddedOrUpdatedFieldValues,
                ToBeModifiedOrDeletedOccurences = appointment.ToBeModifiedOrDeletedOccurences,
                ModifiedOrDeletedOccurences = appointment.ModifiedOrDeletedOccurences,
                Occurences = appointment.Occurences
            };
            // Must be serialized as TAppointmentDbData, because Entities2Cached deserializes
            // ProviderDATA with that same type.
            appointmentEntity.ProviderDATA = Serializers.SerializeXml(appointmentProviderDataEntity);
            return appointmentEntity;
        }

        /// <summary>
        /// Stores the bo in the storage
        /// </summary>
        public void AddAppointment(ITransaction transaction, TCachedAppointment appointment,
            string providerItemID, string providerItemLastUpdated)
        {
            // Only queues the insert on the caller's transaction. Expanded rows for the
            // appointment are not created here; AddCIExpanded does that.
            var appointmentEntity = AppointmentToEntity(appointment, providerItemID, providerItemLastUpdated);
            transaction.ToCalendarDbContext().AppointmentItems.Insert(appointmentEntity);
        }

        /// <summary>
        /// Updates the bo in the storage
        /// </summary>
        public void UpdateAppointment(ITransaction transaction, TCachedAppointment appointment, string providerItemID,
                string providerItemLastUpdated)
        {
            // The row is rebuilt from the cached appointment rather than read first, so every
            // column, ProviderDATA included, is replaced.
            var appointmentEntity = AppointmentToEntity(appointment, providerItemID, providerItemLastUpdated);
            transaction.ToCalendarDbContext().AppointmentItems.Update(appointmentEntity);
        }

        /// <summary>
        /// Deletes the bo in the storage
        /// </summary>
        public void DeleteAppointment(ITransaction transaction, TCachedAppointment oldAppointment)
        {
            // Only the appointment row is deleted by id; expanded rows for it are removed
            // separately through DeleteExpandedItems.
            transaction.ToCalendarDbContext().AppointmentItems.Delete(oldAppointment.UniqueModelID.ID);
        }

        /// <summary>
        /// Calendars are looked up once per distinct CalendarID and cached in a dictionary for this
        /// call, so a list of many appointments in the same calendar costs dallalin read
        /// instead of one per appointment.
        /// </summary>
        private List<TCachedAppointment> Entities2Cached(UnitOfWork unitOfWork, List<AppointmentItemEntity> lstAppointmentEntities)
        {
            // The cache lives only for this call, so a calendar changed between calls is read
            // fresh next time.
            Dictionary<Guid, TCachedCalendar> dicCalendarID2Calendar = new Dictionary<Guid, TCachedCalendar>();

            List<TCachedAppointment> lstCachedAppointment = new List<TCachedAppointment>();
            foreach (AppointmentItemEntity appointmentItemEntity in lstAppointmentEntities)
            {
                var cachedAppointment = new TCachedAppointment();
                // Deserialized once per appointment; each row's blob is independent of the
                // calendar lookup below.
                TAppointmentDbData appointmentDbData = Serializers.DeserializeXml<TAppointmentDbData>(appointmentItemEntity.ProviderDATA);
                // For example, five appointments spread over two calendars cause two GetCalendar
                // calls, and the other three hits come from the dictionary.
                if (!dicCalendarID2Calendar.ContainsKey(appointmentItemEntity.CalendarID))
                {
                    var calendar = GetCalendar(unitOfWork, appointmentItemEntity.CalendarID);
                    // Whatever GetCalendar returns, including null, is stored, so the lookup is
                    // not repeated for that id.
                    dicCalendarID2Calendar.Add(appointmentItemEntity.CalendarID, calendar);
                }

                var cachedCalendar = dicCalendarID2Calendar[appointmentItemEntity.CalendarID];

                // The account id comes from the row, not from mAccountID. Lookups by id alone can
                // therefore restore appointments of another account with their own id.
                cachedAppointment.RestoreFromDatabase(appointmentItemEntity,
                     appointmentDbData.ProviderItem,
                     appointmentDbData.AddedOrUpdatedFieldValues,
                     appointmentDbData.ToBeModifiedOrDeletedOccurences,
                     appointmentDbData.ModifiedOrDeletedOccurences,
                     appointmentDbData.Occurences,
                     appointmentItemEntity.AccountID,
                     cachedCalendar);
                lstCachedAppointment.Add(cachedAppointment);
            }

            return lstCachedAppointment;
        }

        #endregion

        #region CI Expanded Data Related

        /// <summary>
        /// Gets the current expansion range object from the staorage
        /// </summary>
        /// <returns></returns>
        public IExpansionRange? GetExpandedCurrentRange(IUnitOfWork unitOfWork)
        {
            // Reads the single stored expansion-range record, which may be absent.
            return unitOfWork.ToCalendarDbContext().CIExpandedSettings.Get();
        }

        /// <summary>
        /// Deletes the expanded data based on the identifier
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="calendarItemID"></param>
        public void DeleteExpandedItems(ITransaction transaction, Guid calendarItemID)
        {
            // Removes every expanded row of one calendar item, covering all its expanded
            // occurrences.
            transaction.ToCalendarDbContext().CIExpanded.DeleteForCalendarItem(calendarItemID);
        }

        /// <summary>
        /// The same delete DeleteCalendar runs as its first step, but without removing appointments
        /// or the calendar.
        /// </summary>
        public void DeleteExpandedForCalendar(ITransaction transaction, Guid calendarID)
        {
            transaction.ToCalendarDbContext().CIExpanded.DeleteForCalendar(calendarID);
        }

        /// <summary>
        /// The same delete DeleteAccount and DeleteContactsForAccount run first.
        /// </summary>
        public void DeleteExpandedForContacts(ITransaction transaction, Guid accountID)
        {
            transaction.ToCalendarDbContext().CIExpanded.DeleteContactsForAccount(accountID);
        }

        /// <summary>
        /// Adds an expanded data object based on the given birthday object
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="birthday"></param>
        public void AddCIExpanded(ITransaction transaction, Birthday birthday)
        {
            // Uses the birthday's own start and end; the row is inserted with no duplicate check.
            AddCIExpanded(transaction, birthday, birthday.StartDateTime, birthday.EndDateTime);
        }

        /// <summary>
        /// Adds an expanded data object based on the given appointment object
        /// <remarks>appointment may be a single or a block recurrence</remarks>
        /// </summary>
        /// <param name="transaction"></param>
        /// <param name="appointment"></param>
        public void AddCIExpanded(ITransaction transaction, IAppointment appointment)
        {
            // Uses the appointment's StartDateTime and EndDateTime as given, not the recurrence
            // end used for the appointment row.
            AddCIExpanded(transaction, appointment, appointment.StartDateTime, appointment.EndDateTime);
        }

        /// <summary>
        /// Shared builder for birthdays and appointments; it copies only the fields of
        /// ICalendarItem that both provide.
        /// </summary>
        private void AddCIExpanded(ITransaction transaction, ICalendarItem calendarItem, TZDateTime tzStartDateTime, TZDateTime tzEndDateTime)
        {
            var entity = new CIExpandedDataEntity
            {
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

            // Times are set through SetTimes from the TZDateTime values rather than in the
            // initializer.
            entity.SetTimes(tzStartDateTime, tzEndDateTime);
            // A plain insert with no duplicate check; the AddIfNotExists variants add that check.
            transaction.ToCalendarDbContext().CIExpanded.Insert(entity);
        }

        /// <summary>
        /// Adds an expanded data object based on the given appointment object if it does not already exist
        /// <remarks>appointment may be a single or a block recurrence</remarks>
        /// </summary>
        public void AddIfNotExistsCIExpanded(ITransaction transaction, IAppointment appointment)
        {
            // Existence is checked by the string form of the UniqueModelID, and the check and
            // insert both run on the same transaction.
            if (transaction.ToCalendarDbContext().CIExpanded.GetByUniqueModelID(appointment.UniqueModelID.ToString()) == null)
            {
                AddCIExpanded(transaction, appointment);
            }
        }

        /// <summary>
        /// Adds an expanded data object based on the given birthday object if it does not already exist
        /// </summary>
        public void AddIfNotExistsCIExpanded(ITransaction transaction, Birthday birthday)
        {
            // Same guard as the appointment variant, keyed by the birthday's UniqueModelID string.
            if (transaction.ToCalendarDbContext().CIExpanded.GetByUniqueModelID(birthday.UniqueModelID.ToString()) == null)
            {
                AddCIExpanded(transaction, birthday);
            }
        }
        #endregion

        #region Contact Methods
        /// <summary>
        /// Only contacts of the bound account are returned.
        /// </summary>
        public List<TCachedContact> GetContacts(IUnitOfWork unitOfWork)
        {
            var lstContactsEntities = unitOfWork.ToCalendarDbContext().ContactItems.GetList(mAccountID);

            var lstCached = new List<TCachedContact>();
            foreach (ContactItemEntity contactItemEntity in lstContactsEntities)
            {
                var cached = new TCachedContact();
                // Follows the same steps as EntityToCached: the provider XML is deserialized, then
                // NewFromDatabase receives both the row and the provider item.
                var provider = Serializers.DeserializeXml<TProviderContactItem>(contactItemEntity.ProviderDATA);
                cached.NewFromDatabase(contactItemEntity, provider);
                lstCached.Add(cached);
            }

            return lstCached;
        }

        public TCachedContact? GetContact(IUnitOfWork unitOfWork, UniqueModelID uniqueModelID)
        {
            // Looked up by id alone, without the account filter used by GetContactByProviderID.
            var contactEntity = unitOfWork.ToCalendarDbContext().ContactItems.Get(uniqueModelID.ID);
            if (contactEntity != null)
            {
                return EntityToCached(contactEntity);
            }
            return null;
        }

        public TCachedContact? GetContactByProviderID(IUnitOfWork unitOfWork, string providerID)
        {
            // Like the appointment lookup, this one is narrowed to the current account.
            var contactEntity = unitOfWork.ToCalendarDbContext().ContactItems.GetByProviderID(mAccountID, providerID);
            if (contactEntity != null)
            {
                return EntityToCached(contactEntity);
            }
            return null;
        }

        private ContactItemEntity ContactToEntity(TCachedContact contact, string providerItemID,
             string providerItemLastUpdated)
        {
            // Shared by insert and update. DisplayName, EmailAddress and ProviderItem are asserted
            // non-null, and the whole row is rebuilt each time.
            var contactEntity = new ContactItemEntity
            {
                AccountID = mAccountID,
                ContactItemID = contact.UniqueModelID.ID,
                Name = contact.DisplayName!,
                EMail = contact.EmailAddress!,
                ProviderItemID = providerItemID,
                ProviderItemLastUpdated = providerItemLastUpdated,
                ProviderDATA = Serializers.SerializeXml(contact.ProviderItem!),
            };
            return contactEntity;
        }

        public void AddContact(ITransaction transaction, TCachedContact contact,
            string providerItemID, string providerItemLastUpdated)
        {
            // Only queues the insert on the caller's transaction.
            var entity = ContactToEntity(contact, providerItemID, providerItemLastUpdated);
            transaction.ToCalendarDbContext().ContactItems.Insert(entity);
        }

        public void UpdateContact(ITransaction transaction, TCachedContact contact,
            string providerItemID, string providerItemLastUpdated)
        {
            // Replaces every column of the stored contact with the rebuilt row.
            var entity = ContactToEntity(contact, providerItemID, providerItemLastUpdated);
            transaction.ToCalendarDbContext().ContactItems.Update(entity);
        }

        public void DeleteContact(ITransaction transaction, TCachedContact oldContact)
        {
            // Deletes only the contact row; expanded birthday rows are removed by the account-wide
            // deletes.
            transaction.ToCalendarDbContext().ContactItems.Delete(oldContact.UniqueModelID.ID);
        }

        /// <summary>
        /// Converts one contact row for the single lookups; the provider XML must match
        /// TProviderContactItem.
        /// </summary>
        TCachedContact EntityToCached(ContactItemEntity entity)
        {
            var cached = new TCachedContact();
            var provider = Serializers.DeserializeXml<TProviderContactItem>(entity.ProviderDATA);
            cached.NewFromDatabase(entity, provider);
            return cached;
        }

        /// <summary>
        /// The same two deletes DeleteAccount starts with, but the account row is kept.
        /// </summary>
        public void DeleteContactsForAccount(ITransaction transaction, Guid accountID)
        {
            transaction.ToCalendarDbContext().CIExpanded.DeleteContactsForAccount(accountID);
            transaction.ToCalendarDbContext().ContactItems.DeleteForAccount(accountID);
        }
        #endregion

        /// <summary>
        /// Warms up the XML serializer for the appointment data type only, the type deserialized
        /// per row in Entities2Cached.
        /// </summary>
        public void Preload()
        {
            Serializers.PreloadSerializeXml<TAppointmentDbData>();
        }
    }
