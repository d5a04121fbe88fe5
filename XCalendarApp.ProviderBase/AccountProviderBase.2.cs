/*
 * Keeps a local database cache of one provider account: the account row, its calendars,
 * appointments and contacts, and a table of expanded instances that covers the current display
 * window. Subclasses supply the provider calls through the abstract members; this base decides
 * when they run and stores what they return. A new account goes through Create, which checks the
 * provider and builds the account and its calendars in memory, then Init, which stores them; an
 * existing account goes through Load. User edits mark local rows with a pending SyncOperation and
 * rebuild their expanded rows, and Sync later sends those changes, receives provider changes,
 * refreshes the calendar list and contacts, and renews notification subscriptions. mStorageManager
 * and mAccountEntity are set only by CreateAccountEntity or Load, and every other member reads
 * them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Exceptions;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Net;
using XCalendarApp.Common.Notifications;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Serialization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Util;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Exceptions;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// The type parameters link each cached type to its provider item type, and the new()
    /// constraints let this class create calendars, appointments, contacts and the contacts holder
    /// directly. The same eight parameters are passed on unchanged to StorageManager, so one
    /// storage manager instance handles every entity type of this account.
    /// </summary>
    public abstract class AccountProviderBase<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData> : ICalendarAccount
        where TCachedCalendar : CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
        where TCachedAppointment : CachedAppointment<TProviderAppointmentItem>, new()
        where TCachedContacts : CachedContacts<TCachedContact, TProviderContactItem>, new()
        where TCachedContact : CachedContact<TProviderContactItem>, new()
        where TAppointmentDbData : AppointmentDbData<TProviderAppointmentItem>, new()

    {
        /// <summary>
        /// Within this class the value is the base step of the notification retry back-off in
        /// GetNextRetryTime. SyncCalendarList also uses it as a category value.
        /// </summary>
        public const int FullSyncIntervalMinutes = 15;
        /// <summary>
        /// 24 * 60 = 1440 minutes, one day. WithinMinutes uses it when it is asked for a window of
        /// 0 minutes.
        /// </summary>
        public const int ContactSyncIntervalMinutes = 24 * 60;

        /// <summary>
        /// Null until the first sync that finishes without cancellation. Sync assigns it only after
        /// all sync steps and EndSync have run.
        /// </summary>
        private AccountSyncResult mLastSyncResult;

        /// <summary>
        /// Holds the calendars that Create builds in memory, so they can be read before anything is
        /// stored. Init sets it back to null, and the Calendars property then reads from the
        /// database.
        /// </summary>
        private List<ICalendar> mCalendars;
        private TCachedContacts mContacts;

        /// <summary>
        /// Protected so that subclasses can turn on further features. The constructor always starts
        /// with BirthdaysFromContacts enabled.
        /// </summary>
        protected AccountSupportsFeatures mSupportedFeatures;

        /// <summary>
        /// Stored on a new account entity, written into every sync log line, and passed to contact
        /// date checks and birthday expansion.
        /// </summary>
        public abstract AccountType AccountType { get; }

        /// <summary>
        /// Runs with the given credentials and returns the provider's view of the account. Create,
        /// UpdateSecurityInfo and CheckAccountStatus compare its ProviderAccountID with the stored
        /// one. An AccountAuthorizationException thrown here during a sync becomes
        /// AccountAuthorizationProblem in CheckAccountStatus.
        /// </summary>
        protected abstract Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo);
        /// <summary>
        /// Each entry supplies CalendarID, ProviderItem, Name, TimezoneId and DefaultCategoryID.
        /// Both CreateInitialCalendars and SyncCalendarList turn entries into cached calendars with
        /// the same field mapping.
        /// </summary>
        protected abstract Task<ProviderCalendarList<TProviderCalendarItem>> GetProviderCalendarList();
        /// <summary>
        /// The add and update calls return the provider's version of the item, and the caller
        /// stores it as the appointment's ProviderItem. The provider ID and last-updated value
        /// written to the database are then read from that returned item.
        /// </summary>
        protected abstract Task<TProviderAppointmentItem> SyncSendAppointmentAddToProvider(TCachedAppointment appointment);
        protected abstract Task<TProviderAppointmentItem> SyncSendAppointmentUpdateToProvider(TCachedAppointment appointment);
        /// <summary>
        /// These are only awaited. The caller does its local bookkeeping only after they return
        /// without an exception.
        /// </summary>
        protected abstract Task SyncSendAppointmentDeleteFromProvider(TCachedAppointment appointment);
        protected abstract Task SyncSendAppointmentOccurrenceUpdateToProvider(TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields);
        protected abstract Task SyncSendAppointmentOccurrenceDeleteFromProvider(TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields);
        /// <summary>
        /// Gets the SyncResult that SyncReceiveCalendar returns and logs, so counts and update
        /// ranges added here reach the caller. The protected helpers
        /// SyncReceiveAppointmentCreateOrUpdate and SyncReceiveAppointmentDelete take a transaction
        /// and that SyncResult for this step.
        /// </summary>
        protected abstract Task SyncReceiveCalendarFromProvider(TCachedCalendar cachedCalendar, SyncResult syncResult);
        protected abstract Task SyncReceiveContactsFromProvider(SyncResult syncResult);
        /// <summary>
        /// The ID and last-updated values are passed to the storage manager every time an
        /// appointment or contact row is added or updated. The ID is also the key used to find the
        /// local copy of a received or deleted provider item.
        /// </summary>
        public abstract string GetProviderItemID(TProviderAppointmentItem item);
        public abstract string GetProviderItemLastUpdated(TProviderAppointmentItem item);
        public abstract string GetProviderItemID(TProviderContactItem item);
        public abstract string GetProviderItemLastUpdated(TProviderContactItem item);

        /// <summary>
        /// A read-through to the shared settings singleton, so changes to
        /// BackgroundSyncIntervalInMinutes or BirthdayReminderInMinutes take effect on the next
        /// read.
        /// </summary>
        protected ApplicationSettings mApplicationSettings => ApplicationSettings.Instance;

        /// <summary>
        /// New accounts are not stored yet, so property setters only change memory until Init adds
        /// the row.
        /// </summary>
        private void StoreAccountEntity()
        {
            // Each write opens its own unit of work and transaction, so every setter call is
            // committed separately from anything else the caller is doing.
            if (!mAccountEntity.IsNew)
            {
                using (var unitOfWork = new UnitOfWork(false, false, "StoreAccountEntity"))
                {
                    using (var trans = unitOfWork.StartTransaction("StoreAccountEntity"))
                    {
                        mStorageManager.UpdateAccount(trans, mAccountEntity);
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Read from the entity, so it is only valid after Create or Load.
        /// </summary>
        public Guid AccountID => mAccountEntity.AccountID;

        /// <summary>
        /// The setter is protected. CheckAccountStatus uses it during a sync to follow an e-mail
        /// change reported by the provider, and the change is committed at once.
        /// </summary>
        public string ProviderAccountEMail
        {
            get { return mAccountEntity.ProviderAccountEMail; }
            protected set
            {
                mAccountEntity.ProviderAccountEMail = value;
                StoreAccountEntity();
            }
        }

        public string ProviderAccountID => mAccountEntity.ProviderAccountID;
        public string AccountDescription => mAccountEntity.AccountDescription;

        /// <summary>
        /// Setting this property directly only saves the flag. SetSyncBirthdays also adds or
        /// removes the expanded birthday rows.
        /// </summary>
        public bool SyncContactsBirthdays
        {
            get { return mAccountEntity.SyncContactsBirthdays; }
            set
            {
                mAccountEntity.SyncContactsBirthdays = value;
                StoreAccountEntity();
            }
        }

        public UtcDateTime? LastContactsUpdateTime => mAccountEntity.LastContactsUpdateTime;

        /// <summary>
        /// Unlike the property setters, this helper and the other Update helpers below write inside
        /// the caller's transaction. Their changes are committed or lost together with the caller's
        /// other work.
        /// </summary>
        protected void UpdateLastContactsUpdateTime(Transaction trans, UtcDateTime? lastContactsUpdateTime)
        {
            mAccountEntity.LastContactsUpdateTime = lastContactsUpdateTime;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        public string LastContactsSyncState => mAccountEntity.LastContactsSyncState;

        protected void UpdateLastContactsSyncState(Transaction trans, string syncState)
        {
            mAccountEntity.LastContactsSyncState = syncState;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        public UtcDateTime? LastContactsReceiveAttempt => mAccountEntity.LastContactsReceiveAttempt;

        protected void UpdateLastContactsReceiveAttempt(Transaction trans, UtcDateTime? lastContactsReceiveAttempt)
        {
            mAccountEntity.LastContactsReceiveAttempt = lastContactsReceiveAttempt;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        /// <summary>
        /// Null until the first subscription attempt has been stored. SubscribeAccountNotifications
        /// treats null as due now.
        /// </summary>
        public UtcDateTime? NextNotificationSubscriptionDateTime => mAccountEntity.NextNotificationSubscriptionDateTime;

        protected void UpdateNextNotificationSubscriptionDateTime(Transaction trans,
            UtcDateTime nextNotificationSubscriptionDateTime)
        {
            mAccountEntity.NextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        /// <summary>
        /// The number of consecutive subscription failures. It is reset to 0 on a successful or an
        /// already-exists/not-supported attempt, and it sets the back-off in GetNextRetryTime.
        /// </summary>
        public int NotificationSubscriptionErrorCount => mAccountEntity.NotificationSubscriptionErrorCount;

        protected void UpdateNotificationSubscriptionErrorCount(Transaction trans, int notificationSubscriptionErrorCount)
        {
            mAccountEntity.NotificationSubscriptionErrorCount = notificationSubscriptionErrorCount;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        /// <summary>
        /// Scoped to one account ID. Create and Load each build a new instance, and every database
        /// call in this class goes through it.
        /// </summary>
        protected StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData> mStorageManager;
        /// <summary>
        /// The in-memory account row behind most public properties. Changes reach the database only
        /// through UpdateAccount, either from StoreAccountEntity or from the Update helpers.
        /// </summary>
        private AccountEntity mAccountEntity;

        public AccountSecurityInfo AccountSecurityInfo => mAccountSecurityInfo;

        /// <summary>
        /// Every get asks the storage manager to read the security info from the entity, and every
        /// set writes it back and stores the entity. A changed copy therefore has to be assigned
        /// back, as OnTokenRefresh does.
        /// </summary>
        protected AccountSecurityInfo mAccountSecurityInfo
        {
            get { return mStorageManager.GetAccountSecurityInfo(mAccountEntity); }
            set
            {
                mStorageManager.SetAccountSecurityInfo(mAccountEntity, value);
                StoreAccountEntity();
            }
        }

        /// <summary>
        /// A cancelled sync does not replace this value, so it can be older than the last call to
        /// Sync.
        /// </summary>
        public SyncResult LastSyncResult => mLastSyncResult;

        /// <summary>
        /// While mCalendars is null, every read queries the database again.
        /// </summary>
        public List<ICalendar> Calendars
        {
            get
            {
                if (mCalendars == null)
                    return GetCalendars();
                else
                    return mCalendars;
            }
        }

        public IAccountSupportsFeatures SupportedFeatures => mSupportedFeatures;

        /// <summary>
        /// Replaced by the token given to each Sync call, so every step and helper of one sync
        /// checks the same token. The default None never signals, so CheckCancelled does not throw
        /// outside a sync.
        /// </summary>
        protected CancellationToken mCancelSync = CancellationToken.None;

        /// <summary>
        /// mStorageManager and mAccountEntity are not set here, so Create or Load must run before
        /// any member that uses them.
        /// </summary>
        public AccountProviderBase()
        {
            mCalendars = null;
            mContacts = new TCachedContacts();
            mLastSyncResult = null;

            mSupportedFeatures = new AccountSupportsFeatures() { BirthdaysFromContacts = true };
        }

        /// <summary>
        /// The account entity is built on a background thread. Create leaves the account marked
        /// IsNew, and nothing is written to the database until Init runs.
        /// </summary>
        public async Task Create(AccountSecurityInfo accountSecurityInfo)
        {
            Task createAccountEntityTask = null;
            // The lambda only starts the async task. The task is awaited afterwards so that its
            // exceptions reach the caller.
            await ApplicationResponsiveness.RunInBackground(() =>
            {
                createAccountEntityTask = CreateAccountEntity(accountSecurityInfo);
            }, "Create");

            await createAccountEntityTask;

            // The initial calendars go into mCalendars because nothing is stored yet. The
            // Calendars property returns them until Init stores them and clears the field.
            mCalendars = (await CreateInitialCalendars()).ToList<ICalendar>();
        }

        public async Task UpdateSecurityInfo(AccountSecurityInfo accountSecurityInfo)
        {
            // The provider is checked with the new credentials before anything is stored, so a
            // mismatch or a failing check leaves the stored credentials unchanged.
            var providerAccountInfo = await CheckProviderAccountInfo(accountSecurityInfo);

            // New credentials are accepted only when they resolve to the same provider account ID
            // as the stored one.
            if ((ProviderAccountID == providerAccountInfo.ProviderAccountID))
            {
                mAccountSecurityInfo = accountSecurityInfo;
            }
            else
            {
                throw new AccountSecurityInfoException(Localizer.GetString("AccountSecurityInfoMismatch"));
            }
        }

        private async Task CreateAccountEntity(AccountSecurityInfo accountSecurityInfo)
        {
            // The network check runs before any provider call, so creating an account does not
            // start when no connection is reported.
            NetworkConnection.CheckNetworkAvailable();

            var providerAccountInfo = await CheckProviderAccountInfo(accountSecurityInfo);

            // The new GUID is only the local key. The provider's own identifier is kept separately
            // as ProviderAccountID, and later checks compare against that.
            var accountID = Guid.NewGuid();

            // The storage manager is bound to the new ID before the entity exists, because the
            // mAccountSecurityInfo setter below already goes through it.
            mStorageManager = new StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData>(accountID);

            mAccountEntity = new AccountEntity()
            {
                IsNew = true,
                AccountID = accountID,
                AccountType = AccountType,
                ProviderAccountID = providerAccountInfo.ProviderAccountID,
                ProviderAccountEMail = providerAccountInfo.ProviderAccountEMail,
                AccountDescription = providerAccountInfo.DefaultAccountDescription,
                SyncContactsBirthdays = true
            };

            // Goes through the setter, which stores the security info on the entity.
            // StoreAccountEntity does nothing while IsNew is set.
            mAccountSecurityInfo = accountSecurityInfo;
        }

        private async Task<List<TCachedCalendar>> CreateInitialCalendars()
        {
            // The provider's list is turned into cached calendars one to one, in the order the
            // provider returns them.
            var providerCalendarList = await GetProviderCalendarList();
            var cachedCalendarList = new List<TCachedCalendar>();
            foreach (var providerCalendarInfo in providerCalendarList)
            {
                var cachedCalendar = new TCachedCalendar();
                // Initial calendars are built in memory only. They are stored by Init through
                // StoreNewAccountAndCalendars.
                cachedCalendar.NewFromProvider(providerCalendarInfo.CalendarID, providerCalendarInfo.ProviderItem);

                // DefaultCategoryID comes from the provider as is. Only the -2 value is remapped
                // below.
                cachedCalendar.CategoryID = providerCalendarInfo.DefaultCategoryID;
                cachedCalendar.Name = providerCalendarInfo.Name;
                cachedCalendar.TimeZoneId = providerCalendarInfo.TimezoneId;
                // A -2 category marks a birthday calendar. It is hidden by default and given
                // category 22.
                cachedCalendar.Display = providerCalendarInfo.DefaultCategoryID != -2;

                if (cachedCalendar.CategoryID == -2)
                    cachedCalendar.CategoryID = 22;

                cachedCalendarList.Add(cachedCalendar);
            }

            return cachedCalendarList;
        }

        /// <summary>
        /// Returns -2 when the lower-cased name contains any pattern from any installed language,
        /// and 8 otherwise. The patterns come from a '|'-separated localized string.
        /// </summary>
        protected int GetCalendarCategoryIDFromName(string calendarName)
        {
            // Only the name is lower-cased, so a match needs the patterns in the localized string
            // to be lower case already. A null name throws at ToLower. For example, with a pattern
            // that occurs in "my private calendar", the name "My Private Calendar" returns -2.
            calendarName = calendarName.ToLower();

            // Every installed language is checked, not only the current one, so a name in any of
            // these languages is recognised. The first matching pattern returns at once.
            foreach (var language in Localizer.GetInstalledLanguages())
            {
                string[] patterns = Localizer.GetStringForLanguage(language, "VerjaardagPatterns").Split('|');

                foreach (var pattern in patterns)
                {
                    if (calendarName.Contains(pattern))
                        return -2;
                }
            }
            
            return 8;
        }

        /// <summary>
        /// Reads the stored entity for this ID and returns this object so the call can be chained.
        /// Unlike Create, no provider call and no calendar list are involved.
        /// </summary>
        public IAccount Load(Guid accountID)
        {
            mStorageManager = new StorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData>(accountID);

            mAccountEntity = mStorageManager.GetAccount();

            return this;
        }

        /// <summary>
        /// The first Init persists the account and its initial calendars in one transaction. It
        /// then clears mCalendars so that later reads come from the database.
        /// </summary>
        public virtual void Init()
        {
            // Only a new account is stored. For a loaded account, or on a second call, Init does
            // nothing. If storing throws, the two lines after it do not run and IsNew stays true.
            if (mAccountEntity.IsNew)
            {
                StoreNewAccountAndCalendars();
                mAccountEntity.IsNew = false;
                mCalendars = null;
            }
        }

        private void StoreNewAccountAndCalendars()
        {
            using (var uow = new UnitOfWork(false, false, "StoreNewAccountAndCalendars"))
            {
                using (var trans = uow.StartTransaction("StoreNewAccountAndCalendars"))
                {
                    // The account row is added before its calendars in the same transaction, so
                    // either all of them are committed or none.
                    mStorageManager.AddAccount(trans, mAccountEntity);
                    // Calendars returns mCalendars at this point, because Create filled it and
                    // Init has not cleared it yet. The cast holds because CreateInitialCalendars
                    // built every entry as TCachedCalendar.
                    foreach (var calendar in this.Calendars)
                    {
                        var cachedCalendar = (TCachedCalendar)calendar;
                        mStorageManager.AddNewCalendar(trans, cachedCalendar);
                    }

                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Passed straight on to the storage manager for this account.
        /// </summary>
        public void Preload()
        {
            mStorageManager.Preload();
        }

        /// <summary>
        /// All calendars and then the account are deleted in one transaction, so a failure leaves
        /// the account intact.
        /// </summary>
        public void Remove()
        {
            using (var uow = new UnitOfWork(false, false, "Remove"))
            {
                using (var trans = uow.StartTransaction("Remove"))
                {
                    // The calendars are read through the same unit of work that holds the
                    // transaction. Each calendar is deleted before the account row.
                    foreach (var cachedCalendar in mStorageManager.GetCalendars(uow))
                        mStorageManager.DeleteCalendar(trans, cachedCalendar.CalendarID);

                    mStorageManager.DeleteAccount(trans, AccountID);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Builds a new list from the database on every call. Changing the list does not change
        /// what is stored.
        /// </summary>
        public List<ICalendar> GetCalendars()
        {
            using (var uow = new UnitOfWork(false, false, "GetCalendars"))
            {
                return mStorageManager.GetCalendars(uow).ToList<ICalendar>();
            }
        }

        /// <summary>
        /// The recurrence is normalized for the provider before validation, so the validation
        /// checks the corrected pattern.
        /// </summary>
        public UpdateRange AddAppointment(ICalendar calendar, IAppointmentFields appointmentFields, out UniqueModelID newModelId)
        {
            // The calendar's permission is checked before the fields are examined, so a locked
            // calendar fails even with valid fields.
            if (!calendar.IsAddAllowed)
                throw new ArgumentException("No Add allowed in calendar");

            var recurrenceInfo = appointmentFields.RecurrenceInfo;
            if (recurrenceInfo != null)
            {
                // Recurrence info is allowed only on a series.
                if (appointmentFields.RecurrenceType != RecurrenceType.Series)
                    throw new Exception("RecurrenceInfo only valid for Series");

                CorrectProviderSpecificRecurrenceInfo(recurrenceInfo);

                string recurrenceValidationMessage;
                if (!recurrenceInfo.Pattern.Validate(out recurrenceValidationMessage))
                    throw new Exception("Error in recurrence: " + recurrenceValidationMessage);
            }

            // The appointment is created in memory from the user fields for this account and
            // calendar. Its model ID is assigned to the out parameter before anything is stored.
            var updateRange = new UpdateRange();
            var cachedCalendar = (TCachedCalendar)calendar;
            var newAppointment = new TCachedAppointment();
            newAppointment.NewFromUser(appointmentFields, AccountID, cachedCalendar);
            newModelId = newAppointment.UniqueModelID;

            using (var uow = new UnitOfWork(false, false, "AddAppointment"))
            {
                using (var trans = uow.StartTransaction("AddAppointment"))
                {
                    // The row and its expanded instances are written in one transaction, so the
                    // new item is visible in the views as soon as it commits.
                    AddAppointmentAndExpanded(trans, newAppointment);
                    trans.Commit();
                }
            }

            // Only the new fields are needed for the range, because an added appointment has no
            // old position to refresh.
            updateRange.AddAppointment(appointmentFields);
            return updateRange;
        }

        /// <summary>
        /// The default leaves the recurrence as it is. SetRecurrenceInfoExactDate is a helper an
        /// override can use here.
        /// </summary>
        protected virtual void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
        {
        }

        /// <summary>
        /// Only absolute monthly and absolute yearly patterns carry the OnlyExactDates flag. Any
        /// other pattern type passes through unchanged.
        /// </summary>
        protected void SetRecurrenceInfoExactDate(RecurrenceInfo recurrenceInfo, bool onlyExactDates)
        {
            var recurrencePattern = recurrenceInfo.Pattern;
            if (recurrencePattern.PatternType == RecurrencePatternType.AbsoluteMonthly)
                ((RecurrencePatternAbsoluteMonthly)recurrencePattern).OnlyExactDates = onlyExactDates;

            if (recurrencePattern.PatternType == RecurrencePatternType.AbsoluteYearly)
                ((RecurrencePatternAbsoluteYearly)recurrencePattern).OnlyExactDates = onlyExactDates;
        }

        /// <summary>
        /// The lookup, the change and the transaction all share one unit of work. The transaction
        /// is opened only after the permission checks and the in-memory change, so a failed check
        /// writes nothing.
        /// </summary>
        public UpdateRange UpdateAppointment(UniqueModelID uniqueModelID, IAppointmentFields appointmentFields)
        {
            var updateRange = new UpdateRange();
            using (var uow = new UnitOfWork(false, false, "UpdateAppointment"))
            {
                var appointment = mStorageManager.GetAppointment(uow, uniqueModelID);
                if (!uniqueModelID.IsRecurrenceOccurence)
                {
                    // Editing is allowed when either a full update or a status-only update is
                    // enabled.
                    if (!appointment.Enabled.IsSet(AppointmentSupportedType.Update) && 
                        !appointment.Enabled.IsSet(AppointmentSupportedType.UpdateStatusOnly))
                    {
                        // The debug data is attached to the exception's Data, so whoever handles
                        // the exception receives the appointment's state together with the error.
                        var debugManager = new DebugDataManager();
                        string debugData = debugManager.GetAppointmentDebugData(uniqueModelID);
                        var exception = new ArgumentException("No edit of appointment allowed");
                        exception.Data.Add("AppointmentDebugData", debugData);
                        throw exception;
                    }

                    // The range is widened with both the old and the new fields, so the display
                    // refreshes where the item was and where it now is.
                    updateRange.AddAppointment(appointment);
                    appointment.Update(appointmentFields);
                    updateRange.AddAppointment(appointmentFields);
                }
                else
                {
                    // An occurrence is checked against its own Enabled flags, which may differ
                    // from the series.
                    var appointmentOccurence = appointment.GetOccurrence(uniqueModelID.InstanceID.Value);

                    if (!appointmentOccurence.Enabled.IsSet(AppointmentSupportedType.Update) &&
                        !appointmentOccurence.Enabled.IsSet(AppointmentSupportedType.UpdateStatusOnly))
                    {
                        var debugManager = new DebugDataManager();
                        string debugData = debugManager.GetAppointmentDebugData(uniqueModelID);
                        var exception = new ArgumentException("No edit of appointment occurrence allowed");
                        exception.Data.Add("AppointmentDebugData", debugData);
                        throw exception;
                    }

                    updateRange.AddAppointment(appointmentOccurence);
                    // The change is recorded on the series object, and then the whole series is
                    // rewritten and expanded again below.
                    appointment.UpdateOccurence(uniqueModelID.InstanceID.Value, appointmentFields);
                    updateRange.AddAppointment(appointmentFields);
                }

                using (var trans = uow.StartTransaction("UpdateAppointment"))
                {
                    UpdateAppointmentAndExpanded(trans, appointment);
                    trans.Commit();
                }
            }

            return updateRange;
        }

        /// <summary>
        /// Checks permission against the series or the single occurrence, like UpdateAppointment,
        /// but tests the Delete flag instead of the update flags.
        /// </summary>
        public UpdateRange DeleteAppointment(UniqueModelID uniqueModelID)
        {
            var updateRange = new UpdateRange();
            using (var uow = new UnitOfWork(false, false, "DeleteAppointment"))
            {
                var appointment = mStorageManager.GetAppointment(uow, uniqueModelID);
                if (!uniqueModelID.IsRecurrenceOccurence)
                {
                    if (!appointment.Enabled.IsSet(AppointmentSupportedType.Delete))
                        throw new ArgumentException("No delete of appointment allowed");

                    // The range is taken from the appointment before it is changed or removed, so
                    // the views refresh where it was shown.
                    updateRange.AddAppointment(appointment);
                    // An appointment the provider has never seen is deleted locally outright.
                    // Otherwise it is marked Delete and kept until a sync sends the delete.
                    if (appointment.SyncOperation == SyncOperation.Add)
                    {
                        using (var trans = uow.StartTransaction("DeleteAppointment"))
                        {
                            DeleteAppointmentAndExpanded(trans, appointment);
                            trans.Commit();
                        }
                    }
                    else
                    {
                        // UpdateAppointmentAndExpanded rebuilds the expanded rows, and
                        // UpdateExpandedDataForAppointment skips any appointment marked Delete.
                        // The instances therefore disappear from the views right away, while the
                        // row itself waits for the sync.
                        appointment.SyncOperation = SyncOperation.Delete;
                        using (var trans = uow.StartTransaction("DeleteAppointment"))
                        {
                            UpdateAppointmentAndExpanded(trans, appointment);
                            trans.Commit();
                        }
                    }

                    // When a subclass reports series that share this ID, those are deleted locally
                    // as well, and the whole range is refreshed.
                    var sameIdSeries = GetSameIdSeries(appointment);
                    if (sameIdSeries != null)
                    {
                        using (var trans = uow.StartTransaction("DeleteAppointment"))
                        {
                            foreach (var sameIdAppointment in sameIdSeries)
                            {
                                DeleteAppointmentAndExpanded(trans, sameIdAppointment);
                            }
                            trans.Commit();
                        }
                        // Replaces the range collected so far, because the extra series can lie
                        // anywhere.
                        updateRange = UpdateRange.All;
                    }
                }
                else
                {
                    // Deleting one occurrence changes the series: it is recorded on the series
                    // object, which is then rewritten and expanded again.
                    var appointmentOccurence = appointment.GetOccurrence(uniqueModelID.InstanceID.Value);
                    if (!appointmentOccurence.Enabled.IsSet(AppointmentSupportedType.Delete))
                        throw new ArgumentException("No delete of appointment occurence allowed");

                    updateRange.AddAppointment(appointmentOccurence);
                    appointment.DeleteOccurence(uniqueModelID.InstanceID.Value);
                    using (var trans = uow.StartTransaction("DeleteAppointment"))
                    {
                        UpdateAppointmentAndExpanded(trans, appointment);
                        trans.Commit();
                    }
                }

            }

            return updateRange;
        }

        /// <summary>
        /// Returning null means no extra deletes. Any non-null list, even an empty one, makes
        /// DeleteAppointment return UpdateRange.All.
        /// </summary>
        protected virtual List<TCachedAppointment> GetSameIdSeries(TCachedAppointment appointment)
        {
            return null;
        }

        /// <summary>
        /// Changes only the RSVP status, using a copy of the current fields, and goes through the
        /// normal update path and its permission checks.
        /// </summary>
        public UpdateRange SetAppointmentStatus(UniqueModelID uniqueModelID, IAppointment currentAppointment, RsvpType rsvpType)
        {
            // The copy is taken from the appointment the caller passes in, not from the stored
            // row. Any other difference between the two is written as well.
            var appointmentFields = new CachedAppointmentFields(currentAppointment);
            appointmentFields.RsvpStatus = rsvpType;
            return UpdateAppointment(uniqueModelID, appointmentFields);
        }

        /// <summary>
        /// The error is recorded in the given result, logged and reported globally, but not
        /// rethrown, so the caller goes on after it. The caller attributes are filled in by the
        /// compiler from the call site, so the report names the calling method.
        /// </summary>
        private void HandleUnexpectedSyncException(SyncResult syncResult, Exception ex, SyncAction action, string actionDetails
            , [System.Runtime.CompilerServices.CallerMemberName] string caller = null
            , [System.Runtime.CompilerServices.CallerFilePath] string filePath = null
            , [System.Runtime.CompilerServices.CallerLineNumber] int lineNumber = 0
            )
        {
            syncResult.AddError(this, ex, action , actionDetails );
            LogSync("ERROR: " + ex.Message);
            GlobalExceptionHandler.HandleUnexpectedError(ex, caller, filePath, lineNumber);
        }


        public async Task<AccountSyncResult> Sync(CancellationToken cancelSync, SyncParam syncParam)
        {
            // The result is tied to this account. Each step adds its own SyncResult as a
            // sub-result.
            var accountSyncResult = new AccountSyncResult(this);

            // Stored in a field so that every helper called during this sync checks the same token
            // through CheckCancelled.
            mCancelSync = cancelSync;
            LogSync("Start");

            // The timer covers the whole sync, including EndSync and the assignment of
            // LastSyncResult, because the using block closes after them.
            using (Logger.LogTime(Module.ProviderBase, "Sync " + AccountDescription))
            {
                try
                {
                    // A cancellation requested during InitSync is caught here before any provider
                    // call.
                    await InitSync(syncParam);
                    CheckCancelled();

                    // On an authorization failure this sets AccountAuthorizationProblem, which
                    // makes the check below skip every remaining step.
                    await CheckAccountStatus(accountSyncResult);

                    if (accountSyncResult.AccountSyncResultCode == AccountSyncResultCode.Ok)
                    {
                        // The calendar list is refreshed only for a full-account sync that is not
                        // a standalone background run.
                        if ((syncParam.CalendarToSync == null) && 
                            (syncParam.SyncReason != SyncReason.BackgroundSyncStandAlone) && 
                            (syncParam.SyncReason != SyncReason.BackgroundSyncStandAldallaLinOnly))
                        {
                            var calendarListResult = await SyncCalendarList();
                            accountSyncResult.AddSubResult(calendarListResult);
                        }

                        // Calendars are synced after the calendar list is refreshed, so calendars
                        // the provider has just added are included in the same run.
                        var sendResult = await SyncCalendars(syncParam);
                        accountSyncResult.AddSubResult(sendResult);

                        // A calendar-only background sync skips contacts and account
                        // subscriptions. SyncCalendars also skips sending and calendar
                        // subscriptions for this reason.
                        if (syncParam.SyncReason != SyncReason.BackgroundSyncStandAldallaLinOnly)
                        {
                            var contactsResult = await SyncReceiveContacts(syncParam.SyncReason);
                            accountSyncResult.AddSubResult(contactsResult);

                            // The variable is reused for the account subscription result. The
                            // calendar send result was already added above.
                            sendResult = await SubscribeAccountNotifications();
                            accountSyncResult.AddSubResult(sendResult);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    HandleUnexpectedSyncException(accountSyncResult, ex, SyncAction.General, null);
                }
                finally
                {
                    // EndSync runs on every path, including cancellation and errors, so subclasses
                    // can release per-sync state.
                    EndSync();
                    
                }

                try
                {

                    // If cancellation was requested, LastSyncResult keeps the previous result
                    // instead of a partial one.
                    CheckCancelled();
                    mLastSyncResult = accountSyncResult;
                    CheckCancelled();

                }
                catch (OperationCanceledException)
                {
                }
                catch (Exception ex)
                {
                    HandleUnexpectedSyncException(accountSyncResult, ex, SyncAction.General, null);
                }

            }

            // This checks the token itself rather than catching an exception, so a cancellation
            // that arrived after all steps finished still marks the result Cancelled.
            if (mCancelSync.IsCancellationRequested)
            {
                LogSync("Cancelled");
                accountSyncResult.AccountSyncResultCode = AccountSyncResultCode.Cancelled;
            }


            return accountSyncResult;
        }

        /// <summary>
        /// Throws OperationCanceledException when the current sync token is cancelled. The sync
        /// helpers rethrow this exception, so it travels up to Sync.
        /// </summary>
        protected void CheckCancelled()
        {
            mCancelSync.ThrowIfCancellationRequested();
        }

        /// <summary>
        /// A mismatch or an unexpected error is recorded without rethrowing, so Sync continues with
        /// the remaining steps unless an authorization error set the code.
        /// </summary>
        protected async Task CheckAccountStatus(AccountSyncResult accountSyncResult)
        {
            try
            {
                // Every sync first re-checks that the stored credentials still belong to the same
                // provider account.
                var providerAccountInfo = await CheckProviderAccountInfo(mAccountSecurityInfo);

                CheckCancelled();

                // A different account ID is not an authorization error, so it lands in the generic
                // catch as an unexpected error and leaves the result code unchanged.
                if (providerAccountInfo.ProviderAccountID != ProviderAccountID)
                    throw new AccountSecurityInfoException(Localizer.GetString("AccountSecurityInfoMismatch"));

                // The new e-mail address goes through the property setter, which commits it at
                // once in its own transaction.
                if (ProviderAccountEMail != providerAccountInfo.ProviderAccountEMail)
                {
                    this.ProviderAccountEMail = providerAccountInfo.ProviderAccountEMail;
                }
            }
            catch (AccountAuthorizationException authorizationEx)
            {
                accountSyncResult.AddError(this, authorizationEx, SyncAction.CheckAccountPermission);
                accountSyncResult.AccountSyncResultCode = AccountSyncResultCode.AccountAuthorizationProblem;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(accountSyncResult, ex, SyncAction.CheckAccountPermission, null);
            }

        }

        /// <summary>
        /// The base clears the time zone helper's cached data at the start of every sync. An
        /// override that does not call the base skips this clearing.
        /// </summary>
        protected virtual async Task InitSync(SyncParam syncParam)
        {
            XDependencyService.Get<IXTimeZoneHelper>().ClearCachedData();
        }

        /// <summary>
        /// Called from the finally block in Sync on every path. The base does nothing.
        /// </summary>
        protected virtual void EndSync()
        {
        }

        /// <summary>
        /// The calendar list is read once, in its own unit of work, before the loop. Calendars
        /// added by SyncCalendarList earlier in the same sync are therefore included.
        /// </summary>
        protected async Task<SyncResult> SyncCalendars(SyncParam syncParam)
        {
            var syncResult = new SyncResult();

            List<TCachedCalendar> calendarList;
            using (var uow = new UnitOfWork(false, false, "SyncCalendars"))
            {
                calendarList = mStorageManager.GetCalendars(uow);
            }

            // A non-cancellation error aborts the loop, so calendars after the failing one are not
            // synced in this run.
            try
            {
                foreach (var calendar in calendarList)
                {
                    // Hidden calendars are never sent, received or subscribed.
                    if (calendar.Display &&
                        (
                            (syncParam.CalendarToSync == null) ||
                            calendar.Equals(syncParam.CalendarToSync)
                        ))
                    {
                        if (syncParam.SyncReason != SyncReason.BackgroundSyncStandAldallaLinOnly)
                        {
                            var sendResult = await SyncSendCalendar(calendar);
                            syncResult.AddSubResult(sendResult);
                        }

                        // Within each calendar, local changes are sent before provider changes are
                        // received.
                        var recResult = await SyncReceiveCalendar(calendar, syncParam.SyncReason);
                        CheckCancelled();
                        syncResult.AddSubResult(recResult);

                        if (syncParam.SyncReason != SyncReason.BackgroundSyncStandAldallaLinOnly)
                        {
                            var notResult = await SubscribeCalendarNotifications(calendar);
                            syncResult.AddSubResult(notResult);
                        }
                    }
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.Calendar, null);
            }

            return syncResult;
        }

        /// <summary>
        /// Only appointments with pending sync work are fetched. The counters grow only after an
        /// operation has returned without an exception.
        /// </summary>
        protected async Task<SyncResult> SyncSendCalendar(TCachedCalendar calendar)
        {
            var result = new SyncResult();

            LogSync("Start Send Calendar", calendar);

            List<TCachedAppointment> appointments;
            using (var uow = new UnitOfWork(false, false, "SyncSendCalendar"))
            {
                appointments = mStorageManager.GetAppointmentsToSync(uow, calendar.CalendarID);
            }

            // Each appointment is handled in its own try, so one failing item is logged and the
            // others still sync.
            foreach (var appointment in appointments)
            { 
                try
                {

                    switch (appointment.SyncOperation)

                    {
                        case SyncOperation.Add:
                            await SyncSendAppointmentAdd(appointment);
                            result.Added++;
                            break;

                        case SyncOperation.Update:
                            await SyncSendAppointmentUpdate(appointment);
                            result.Updated++;
                            break;

                        case SyncOperation.Delete:
                            await SyncSendAppointmentDelete(calendar, appointment);
                            result.Deleted++;
                            break;

                        // An unchanged series can still carry occurrence changes, so the code
                        // below still runs for it.
                        case SyncOperation.None:
                            break;

                        default:
                            // An unknown operation is caught by the generic catch below, so that
                            // item is logged and the loop moves on to the next appointment.
                            throw ExceptionCreator.CreateNotImplementedException("SyncSendCalendar");
                    }

                    // Cancellation is checked after the series operation has completed and been
                    // stored, before any occurrence is sent.
                    CheckCancelled();

                    // Occurrence changes are sent after the series operation so that the provider
                    // already knows the series.
                    if (appointment.ToBeModifiedOrDeletedOccurences != null)
                    {
                        // ToList takes a snapshot because entries are removed from the collection
                        // inside the loop.
                        foreach (var toBeModfiedOccurence in appointment.ToBeModifiedOrDeletedOccurences.ToList())
                        {
                            switch (toBeModfiedOccurence.SyncOperation)
                            {
                                case SyncOperation.Update:
                                    await SyncSendAppointmentOccurrenceUpdate(appointment, toBeModfiedOccurence);
                                    result.Updated++;
                                    break;
                                case SyncOperation.Delete:
                                    await SyncSendAppointmentOccurrenceDelete(calendar, appointment, toBeModfiedOccurence);
                                    result.Deleted++;
                                    break;

                                // Only Update and Delete are handled for occurrences. Anything
                                // else throws, which stops the remaining occurrences of this
                                // appointment until the next sync.
                                default:
                                    throw ExceptionCreator.CreateNotImplementedException("SyncSendCalendar");
                            }

                            using (var uow = new UnitOfWork(false, false, "SyncSendCalendar"))
                            {
                                using (var trans = uow.StartTransaction("SyncSendCalendar"))
                                {
                                    // Each occurrence is removed and persisted right after its own
                                    // send, so a later failure does not resend occurrences that
                                    // were already sent.
                                    appointment.ToBeModifiedOrDeletedOccurences.Remove(toBeModfiedOccurence);

                                    // The row is stored with the appointment's current provider ID
                                    // and last-updated value. Only UpdateAppointment is called
                                    // here, so the expanded rows are left as they are.
                                    mStorageManager.UpdateAppointment(trans,
                                        appointment,
                                        GetProviderItemID(appointment.ProviderItem),
                                        GetProviderItemLastUpdated(appointment.ProviderItem));
                                    trans.Commit();
                                }
                            }

                        }
                    }
                   
                }
                catch (OperationCanceledException)
                {
                    // Rethrown out of the loop, so the remaining appointments are not sent.
                    // SyncCalendars rethrows it too, and Sync finally catches it.
                    throw;
                }
                catch (AccountRequestException ex)
                {
                    try
                    {
                        // Attaching the appointment XML is best effort. A failure to serialize
                        // must not hide the original request error.
                        ex.AppointmentData = appointment.SerializeXml();
                    }
                    catch (Exception)
                    {
                    }

                    HandleUnexpectedSyncException(result, ex, SyncAction.Appointment, "Subject: " + appointment?.Subject);
                }
                catch (Exception ex)
                {
                    // Any other failure only affects this appointment. Its pending operation stays
                    // as it was, so it is tried again on the next sync.
                    HandleUnexpectedSyncException(result, ex, SyncAction.Appointment, "Subject: " + appointment?.Subject);
                }

            }

            LogSync("End Send Calendar", calendar, result);
            return result;
        }

        /// <summary>
        /// The provider call runs first. The local sync state is reset only after the call returns
        /// without throwing, so a failed add stays pending.
        /// </summary>
        private async Task SyncSendAppointmentAdd(TCachedAppointment appointment)
        {
            // The item returned by the provider replaces the local one, so the provider ID and
            // last-updated value come from it when the item is stored.
            var providerAppointment = await SyncSendAppointmentAddToProvider(appointment);

            appointment.ProviderItem = providerAppointment;
            // Clearing the operation, status and message marks the item as in step with the
            // provider.
            appointment.SyncOperation = SyncOperation.None;
            appointment.SyncStatus = AppointmentSyncStatus.None;
            appointment.SyncStatusMessage = null;
            // The pending field changes are cleared once the provider has accepted them.
            appointment.mAddedOrUpdatedFieldValues = null;

            using (var uow = new UnitOfWork(false, false, "SyncSendAppointmentAdd"))
            {
                using (var trans = uow.StartTransaction("SyncSendAppointmentAdd"))
                { 
                    UpdateAppointmentAndExpanded(trans, appointment);
                    trans.Commit();
                }
            }

            // The check runs after the commit, so a cancellation here does not lose an add the
            // provider has already accepted.
            CheckCancelled();
        }

        /// <summary>
        /// Follows the same order as SyncSendAppointmentAdd, but uses the provider's update call.
        /// </summary>
        private async Task SyncSendAppointmentUpdate(TCachedAppointment appointment)
        {
            var providerAppointment = await SyncSendAppointmentUpdateToProvider(appointment);

            appointment.ProviderItem = providerAppointment;
            appointment.SyncOperation = SyncOperation.None;
            appointment.SyncStatus = AppointmentSyncStatus.None;
            appointment.SyncStatusMessage = null;
            appointment.mAddedOrUpdatedFieldValues = null;

            using (var uow = new UnitOfWork(false, false, "SyncSendAppointmentUpdate"))
            {
                using (var trans = uow.StartTransaction("SyncSendAppointmentUpdate"))
                { 
                    UpdateAppointmentAndExpanded(trans, appointment);
                    trans.Commit();
                }
            }

            CheckCancelled();
        }

        private async Task SyncSendAppointmentDelete(TCachedCalendar calendar, TCachedAppointment appointment)
        {
            // The local row is removed only after the provider delete has succeeded, so a failure
            // leaves the delete pending for the next sync.
            await SyncSendAppointmentDeleteFromProvider(appointment);
            // A cancellation between the provider delete and the local delete leaves the row
            // marked Delete, so the delete is sent again on the next sync.
            CheckCancelled();

            using (var uow = new UnitOfWork(false, false, "SyncSendAppointmentDelete"))
            {
                using (var trans = uow.StartTransaction("SyncSendAppointmentDelete"))
                {
                    DeleteAppointmentAndExpanded(trans, appointment);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Only the provider call and the cancellation check happen here. SyncSendCalendar removes
        /// the occurrence from the pending list and stores the appointment afterwards.
        /// </summary>
        private async Task SyncSendAppointmentOccurrenceUpdate(TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            await SyncSendAppointmentOccurrenceUpdateToProvider(appointment, appointmentOccurrenceFields);
            CheckCancelled();
        }

        private async Task SyncSendAppointmentOccurrenceDelete(TCachedCalendar calendar, TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            await SyncSendAppointmentOccurrenceDeleteFromProvider(appointment, appointmentOccurrenceFields);
            CheckCancelled();
        }

        /// <summary>
        /// The provider list is fetched before the unit of work is opened, so no database work is
        /// held open during the network call.
        /// </summary>
        protected async Task<SyncResult> SyncCalendarList()
        {
            var syncResult = new SyncResult();

            LogSync("Start CalendarList");

            try
            {
                var providerCalendarList = await GetProviderCalendarList();

                CheckCancelled();

                using (var uow = new UnitOfWork(false, false, "SyncCalendarList"))
                {
                    var cachedCalendarList = mStorageManager.GetCalendars(uow);

                    using (var trans = uow.StartTransaction("SyncCalendarList"))
                    {
                        // Provider calendars whose ID is not yet cached are added as new local
                        // calendars.
                        foreach (var providerCalendarInfo in providerCalendarList)
                        {
                            // Provider and cached calendars are matched by the provider calendar
                            // ID, not by the local CalendarID.
                            if (!cachedCalendarList.Any(c => (c.ProviderCalendarID == providerCalendarInfo.CalendarID)))
                            {
                                var cachedCalendar = new TCachedCalendar();
                                cachedCalendar.NewFromProvider(providerCalendarInfo.CalendarID, providerCalendarInfo.ProviderItem);

                                cachedCalendar.CategoryID = providerCalendarInfo.DefaultCategoryID;
                                cachedCalendar.Name = providerCalendarInfo.Name;
                                cachedCalendar.TimeZoneId = providerCalendarInfo.TimezoneId;
                                // Calendars whose category resolves to -2, the birthday name
                                // pattern, start hidden.
                                cachedCalendar.Display = (providerCalendarInfo.DefaultCategoryID != -2);

                                // The replacement category here is the value of
                                // FullSyncIntervalMinutes (15), while CreateInitialCalendars uses
                                // 22 for the same case.
                                if (cachedCalendar.CategoryID == -2)
                                    cachedCalendar.CategoryID = FullSyncIntervalMinutes;

                                // Category 0 gets the first calendar category not yet in use, and
                                // 1 when every category is taken.
                                if (cachedCalendar.CategoryID == 0)
                                {
                                    // For example, with all IDs {1,2,3,4} and used {1,3}, the pick
                                    // is 2. Sorting usedCategories does not change the pick; the
                                    // order of GetAllCalendarCategoryIDs decides which free ID
                                    // comes first.
                                    var usedCategories = mStorageManager.GetUsedCategories(uow).OrderBy(c => c).ToList();
                                    var availableCategories = Category.GetAllCalendarCategoryIDs().Where(c => (!usedCategories.Contains(c)));
                                    // Casting to int? makes "none available" null instead of 0, so
                                    // the ?? can tell it apart from a real ID and fall back to 1.
                                    cachedCalendar.CategoryID = availableCategories.Select(c => (int?)c).FirstOrDefault() ?? 1;
                                }

                                mStorageManager.AddNewCalendar(trans, cachedCalendar);
                                syncResult.Added++;
                            }
                        }

                        // Cached calendars that no longer exist at the provider are deleted. This
                        // runs in the same transaction as the adds.
                        foreach (var cachedCalendar in cachedCalendarList)
                        {
                            // A cached calendar with no matching provider entry is deleted.
                            // Calendars just added above are not in cachedCalendarList, so they
                            // are not checked again.
                            var providerCalendarInfo = providerCalendarList.FirstOrDefault(p => (p.CalendarID == cachedCalendar.ProviderCalendarID));
                            if (providerCalendarInfo == null)
                            {
                                mStorageManager.DeleteCalendar(trans, cachedCalendar.CalendarID);
                                syncResult.Deleted++;
                            }
                            else
                            {
                                // For a changed calendar only the provider item, name and time
                                // zone are refreshed. The user's category and display choice are
                                // kept.
                                if (cachedCalendar.HasChanged(providerCalendarInfo.ProviderItem))
                                {
                                    cachedCalendar.ProviderCalendarItem = providerCalendarInfo.ProviderItem;
                                    cachedCalendar.Name = providerCalendarInfo.Name;
                                    cachedCalendar.TimeZoneId = providerCalendarInfo.TimezoneId;
                                    mStorageManager.UpdateCalendar(trans, cachedCalendar);
                                    syncResult.Updated++;
                                }
                            }

                        }
                        // Adds, deletes and updates are committed together, so a failure before
                        // this point stores none of them.
                        trans.Commit();

                        LogSync("End calendarlist", null, syncResult);
                    }

                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.CalendarList, null);
            }

            return syncResult;
        }

        /// <summary>
        /// For example, with an interval of 60 minutes and a last attempt 30 minutes ago,
        /// WithinMinutes is true and the receive is skipped. With the last attempt 90 minutes ago,
        /// the calendar is received. With no attempt stored, the calendar is always received.
        /// </summary>
        protected virtual bool IsSyncReceiveCalendarAllowed(TCachedCalendar calendar, SyncReason syncReason)
        {
            // Receiving is throttled only for standalone background syncs. It is skipped when no
            // interval is configured or when the last attempt falls inside the interval. Every
            // other sync reason always receives.
            if (syncReason == SyncReason.BackgroundSyncStandAlone)
            {
                if (!mApplicationSettings.BackgroundSyncIntervalInMinutes.HasValue ||
                    WithinMinutes(calendar.LastReceiveAttempt, mApplicationSettings.BackgroundSyncIntervalInMinutes.Value))
                {
                    LogSync($"SYNC SKIPPED {syncReason},{calendar.LastReceiveAttempt},{mApplicationSettings.BackgroundSyncIntervalInMinutes}", calendar);
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The attempt time is stored only when receiving is allowed, so a skipped receive does not
        /// move the throttling window.
        /// </summary>
        protected async Task<SyncResult> SyncReceiveCalendar(TCachedCalendar calendar, SyncReason syncReason)
        {
            var syncResult = new SyncResult();

            LogSync("Start Receive Calendar", calendar);

            try
            {
                if (IsSyncReceiveCalendarAllowed(calendar, syncReason))
                {

                    using (var uow = new UnitOfWork(false, false, "SyncReceiveCalendar"))
                    {
                        using (var trans = uow.StartTransaction("SyncReceiveCalendar"))
                        {
                            // The attempt time is committed before contacting the provider, so a
                            // failed or cancelled receive still counts for throttling.
                            calendar.LastReceiveAttempt = UtcDateTime.Now;
                            mStorageManager.UpdateCalendar(trans, calendar);
                            trans.Commit();
                        }
                    }

                    // The same syncResult is passed on, so the provider step's counts and update
                    // range are logged and returned from here.
                    await SyncReceiveCalendarFromProvider(calendar, syncResult);

                }

                // Runs even when the receive was skipped, so a requested cancellation still stops
                // the calendar loop.
                CheckCancelled();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                // A failure is recorded for this calendar only and is not rethrown, so
                // SyncCalendars goes on to the next calendar.
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.ReceiveCalendar, "Calendar: " + calendar?.Name);
            }

            LogSync("End Receive Calendar", calendar, syncResult);
            return syncResult;
        }

        /// <summary>
        /// The existing row is matched by provider ID within the calendar. The range is widened
        /// before and after the update, so both the old and the new dates refresh.
        /// </summary>
        protected void SyncReceiveAppointmentCreateOrUpdate(Transaction trans, TCachedCalendar cachedCalendar, TProviderAppointmentItem providerItem, SyncResult syncResult)
        {
            // The ID is read from the provider item itself, so the implementation of
            // GetProviderItemID decides how items are matched.
            var providerItemID = GetProviderItemID(providerItem);

            var existingAppt = mStorageManager.GetAppointmentByProviderID(trans.UnitOfWork, cachedCalendar.CalendarID, providerItemID);
            if (existingAppt != null)
            {
                syncResult.UpdateRange.AddAppointment(existingAppt);

                // Lets subclasses copy local state from the old item before the provider item
                // replaces it.
                BeforeSyncReceiveAppointmentUpdate(existingAppt);

                // The whole provider item is replaced. UpdateAppointmentAndExpanded then stores
                // its new ID and last-updated value and rebuilds the expanded rows.
                existingAppt.ProviderItem = providerItem;

                UpdateAppointmentAndExpanded(trans, existingAppt);

                syncResult.UpdateRange.AddAppointment(existingAppt);

                syncResult.Updated++;
            }
            else
            {
                var newAppt = new TCachedAppointment();
                // A new local appointment for this account and calendar is created from the
                // provider item and added with its expanded rows.
                newAppt.NewFromProvider(providerItem, AccountID, cachedCalendar);

                AddAppointmentAndExpanded(trans, newAppt);

                syncResult.UpdateRange.AddAppointment(newAppt);

                syncResult.Added++;
            }
        }

        /// <summary>
        /// The base does nothing. The hook runs before the provider item on the existing
        /// appointment is replaced.
        /// </summary>
        protected virtual void BeforeSyncReceiveAppointmentUpdate(TCachedAppointment existingAppointment)
        {
        }

        /// <summary>
        /// Returns false when no local appointment has that provider ID, so receiving a delete
        /// twice is harmless.
        /// </summary>
        protected bool SyncReceiveAppointmentDelete(Transaction trans, TCachedCalendar cachedCalendar, String providerID, SyncResult syncResult)
        {
            // The lookup is limited to this calendar, so an item with the same provider ID in
            // another calendar is not touched.
            var cachedAppt = mStorageManager.GetAppointmentByProviderID(trans.UnitOfWork, cachedCalendar.CalendarID, providerID);

            if (cachedAppt != null)
            {
                DeleteAppointmentAndExpanded(trans, cachedAppt);

                syncResult.UpdateRange.AddAppointment(cachedAppt);

                syncResult.Deleted++;

                return true;
            }

            return false;
        }

        /// <summary>
        /// Follows the same rule as IsSyncReceiveCalendarAllowed, but uses the account-level
        /// LastContactsReceiveAttempt instead of a per-calendar time.
        /// </summary>
        protected virtual bool IsSyncReceiveContactsAllowed(SyncReason syncReason)
        {
            if (syncReason == SyncReason.BackgroundSyncStandAlone)
            {
                if (!mApplicationSettings.BackgroundSyncIntervalInMinutes.HasValue ||
                    WithinMinutes(LastContactsReceiveAttempt, mApplicationSettings.BackgroundSyncIntervalInMinutes.Value))
                {
                    LogSync($"SYNC SKIPPED {syncReason},{LastContactsReceiveAttempt},{mApplicationSettings.BackgroundSyncIntervalInMinutes}");
                    return false;
                }
            }
            return true;
        }

        

        /// <summary>
        /// Contacts are received once per account, not once per calendar. Throttling, stamping and
        /// error handling follow SyncReceiveCalendar.
        /// </summary>
        protected async Task<SyncResult> SyncReceiveContacts(SyncReason syncReason)
        {
            var syncResult = new SyncResult();

            LogSync("Start Receive Contacts");

            try
            {
                if (IsSyncReceiveContactsAllowed(syncReason))
                {
                    using (var uow = new UnitOfWork(false, false, "SyncReceiveContacts"))
                    {
                        using (var trans = uow.StartTransaction("SyncReceiveContacts"))
                        {
                            // The attempt is stamped before the provider call, the same way
                            // calendar receives are, so failures are also throttled.
                            UpdateLastContactsReceiveAttempt(trans, UtcDateTime.Now);
                            trans.Commit();
                        }
                    }

                    // The provider step adds its counts to the syncResult passed in. The contact
                    // helpers below let it write rows in its own transaction.
                    await SyncReceiveContactsFromProvider(syncResult);
                    CheckCancelled();
                }
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.ReceiveContacts, null);
            }

            LogSync("End Receive Contacts", null, syncResult);

            return syncResult;
        }

        /// <summary>
        /// Contacts are matched by provider ID alone, across the whole account.
        /// </summary>
        protected void SyncReceiveContactCreateOrUpdate(Transaction trans, TProviderContactItem providerItem, SyncResult syncResult)
        {
            var existingContact = mStorageManager.GetContactByProviderID(trans.UnitOfWork, GetProviderItemID(providerItem));

            if (existingContact != null)
            {
                // The range is widened before and after the provider item is replaced, so both the
                // old and the new birthday refresh.
                syncResult.UpdateRange.AddContactBirthday(existingContact);

                existingContact.ProviderItem = providerItem;
                this.UpdateContactAndExpanded(trans, existingContact);

                syncResult.UpdateRange.AddContactBirthday(existingContact);

                syncResult.Updated++;
            }
            else
            {
                var newContact = new TCachedContact();
                newContact.NewFromProvider(providerItem);
                this.AddContactAndExpanded(trans, newContact);

                syncResult.UpdateRange.AddContactBirthday(newContact);

                syncResult.Added++;
            }
        }

        /// <summary>
        /// The expanded rows are removed by the contact's model ID and then rebuilt. If birthday
        /// sync is off, they are removed and none come back.
        /// </summary>
        private void UpdateContactAndExpanded(Transaction trans, TCachedContact contact)
        {
            mStorageManager.UpdateContact(trans, contact, GetProviderItemID(contact.ProviderItem), GetProviderItemLastUpdated(contact.ProviderItem));
            mStorageManager.DeleteExpandedItems(trans, contact.UniqueModelID.ID);
            UpdateExpandedDataForContact(trans, contact);
        }

        private void AddContactAndExpanded(Transaction trans, TCachedContact contact)
        {
            // A new contact has no expanded rows yet, so none are removed before the birthdays are
            // expanded.
            mStorageManager.AddContact(trans, contact, GetProviderItemID(contact.ProviderItem), GetProviderItemLastUpdated(contact.ProviderItem));
            UpdateExpandedDataForContact(trans, contact);
        }

        private void UpdateExpandedDataForContact(Transaction trans, TCachedContact contact)
        {
            var birthdaysToAdd = new List<Birthday>();
            // The window is read through the caller's unit of work, so it matches the window used
            // for the other expanded rows.
            var expandedRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);
            // Birthdays are expanded only while birthday sync is on and only within the current
            // expanded window.
            if (SyncContactsBirthdays && contact.IsInDateRange(expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime, AccountType))
                birthdaysToAdd.AddRange(contact.ExpandBirthdays(expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime, mApplicationSettings.BirthdayReminderInMinutes ,AccountType));


            foreach (var item in birthdaysToAdd)
            {
                mStorageManager.AddCIExpanded(trans, item);
            }
        }

        /// <summary>
        /// Resolves the provider item to its ID and uses the ID overload, so both overloads match
        /// contacts in the same way.
        /// </summary>
        protected bool SyncReceiveContactDelete(Transaction trans, TProviderContactItem providerContactItem, SyncResult syncResult)
        {
            return this.SyncReceiveContactDelete(trans, GetProviderItemID(providerContactItem), syncResult);
        }

        protected bool SyncReceiveContactDelete(Transaction trans, String providerContactItemId, SyncResult syncResult)
        {
            var cachedContact = mStorageManager.GetContactByProviderID(trans.UnitOfWork, providerContactItemId);

            if (cachedContact != null)
            {
                // The expanded birthday rows are removed before the contact, so none are left
                // pointing at a deleted contact.
                mStorageManager.DeleteExpandedItems(trans, cachedContact.UniqueModelID.ID);
                mStorageManager.DeleteContact(trans, cachedContact);
                syncResult.UpdateRange.AddContactBirthday(cachedContact);
                syncResult.Deleted++;
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when dt lies later than now minus the given number of minutes. A null dt is
        /// treated as MinValue, so it always counts as outside the window.
        /// </summary>
        protected virtual bool WithinMinutes(UtcDateTime? dt, int minutes)
        {
            dt = dt ?? UtcDateTime.MinValue;
            // A value of 0 is replaced by the contact sync interval of 24 hours. So when direct
            // sync is on, standalone background receives run at most once a day.
            if (minutes == 0)
            {
                minutes = ContactSyncIntervalMinutes;
            }

            // For example, with minutes = 60 and now 12:00, utcMinDate is 11:00. A dt of 11:30
            // returns true, and a dt of 10:30 returns false.
            var utcMinDate = UtcDateTime.Now.AddMinutes(minutes * -1);
            // dt was already replaced by MinValue above, so this branch is never taken.
            if (dt == null)
            {
                return false;
            }
            return dt > utcMinDate;
        }

        /// <summary>
        /// True only when BackgroundSyncIntervalInMinutes has a value and that value is 0.
        /// </summary>
        private bool DirectSyncOn()
        {
            if (mApplicationSettings.BackgroundSyncIntervalInMinutes != null)
            {
                if (mApplicationSettings.BackgroundSyncIntervalInMinutes == 0)
                    return true;
            }
            return false;

        }

        /// <summary>
        /// The base renews subscriptions every 3 days, and subclasses can override the period.
        /// </summary>
        protected virtual int SubscriptionRenewalDays => 3;



        private async Task<SyncResult> SubscribeAccountNotifications()
        {
            var syncResult = new SyncResult();

            // Subscriptions are only made when the background sync interval is set to exactly 0. A
            // null interval or any other value skips them, and no state is written.
            if (DirectSyncOn())
            {
                // Due when nothing is scheduled yet or the scheduled time has passed. Otherwise
                // the method returns an empty result without logging.
                if (NextNotificationSubscriptionDateTime == null || NextNotificationSubscriptionDateTime < UtcDateTime.Now)
                {
                    // The old scheduled time is the base. For example, if it was due 1 day ago,
                    // the next renewal becomes 2 days from now. If it was due 10 days ago, adding
                    // 3 days still gives a past time, so the next sync with direct sync on
                    // subscribes again.
                    var nextNotificationSubscriptionDateTime = NextNotificationSubscriptionDateTime ?? UtcDateTime.Now;
                    var notificationSubscriptionErrorCount = NotificationSubscriptionErrorCount;

                    LogSync("Start Subscribe Account Notifications");

                    try
                    {
                        // The next renewal is counted from the previously scheduled time, not from
                        // now, so a late sync does not push the schedule further out. When no time
                        // was stored yet, the base is now.
                        nextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime.AddDays(SubscriptionRenewalDays);
                        // The success values are set before the provider call. Only a subscription
                        // error below overwrites them; the already-exists and not-supported
                        // exceptions keep them, so those cases are persisted as a success.
                        notificationSubscriptionErrorCount = 0;

                        await SubscribeAccountNotificationsProvider();
                        CheckCancelled();
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        // Exceptions rejected by IsSubscriptionError are swallowed without being
                        // recorded in the sync result.
                        if (IsSubscriptionError(ex))
                        {
                            HandleUnexpectedSubscribeException(syncResult, ex, null);

                            notificationSubscriptionErrorCount++;
                            // After a failure the retry time is counted from now, not from the old
                            // schedule. It replaces the renewal time computed above.
                            nextNotificationSubscriptionDateTime = GetNextRetryTime(notificationSubscriptionErrorCount);
                        }
                    }

                    // The schedule and error count are written even when the provider call failed,
                    // so the back-off survives until the next sync.
                    using (var uow = new UnitOfWork(false, false, "SubscribeAccountNotifications"))
                    {
                        using (var trans = uow.StartTransaction("SubscribeAccountNotifications"))
                        {
                            UpdateNextNotificationSubscriptionDateTime(trans, nextNotificationSubscriptionDateTime);
                            UpdateNotificationSubscriptionErrorCount(trans, notificationSubscriptionErrorCount);
                            trans.Commit();
                        }
                    }

                    LogSync("End Subscribe Account Notifications", null, syncResult);
                }
            }

            return syncResult;
        }

        /// <summary>
        /// Returns false for the subscription already-exists and not-supported exceptions. The
        /// callers then treat those as a completed subscription rather than a failure that needs a
        /// retry.
        /// </summary>
        private bool IsSubscriptionError(Exception ex)
        {
            if ((ex is AccountSubscriptionAlreadyExistsException) || (ex is AccountSubscriptionNotSupportedException))
                return false;

            return true;
        }

        private UtcDateTime GetNextRetryTime(int notificationSubscriptionErrorCount)
        {
            int maxRetryIntervalInMinutes = 48 * 60;
            // Back-off doubles per consecutive failure from a 15-minute base: 1 error gives 30
            // minutes, 2 gives 60, 3 gives 120, and so on. The result is capped at 48 hours (2880
            // minutes), reached from 8 errors onward (15 * 256 = 3840).
            var nextRetryInMinutes = FullSyncIntervalMinutes * Math.Pow(2, notificationSubscriptionErrorCount);
            // The comparison is done on the double before casting, so large error counts that
            // would overflow an int still fall back to the cap.
            var retryInMinutes = (nextRetryInMinutes < maxRetryIntervalInMinutes) ? (int)nextRetryInMinutes : maxRetryIntervalInMinutes;
            // The delay is added to the current time. For example, 2 errors give 15 * 4 = 60
            // minutes from now.
            return UtcDateTime.Now.AddMinutes(retryInMinutes);
        }

        /// <summary>
        /// The base does nothing, so an account without an override still stores a new schedule and
        /// an error count of 0 on every due subscription.
        /// </summary>
        protected virtual async Task SubscribeAccountNotificationsProvider()
        {
        }

        /// <summary>
        /// The calendar's fields are changed on the object passed in and stored with it, so the
        /// caller's calendar object shows the new schedule.
        /// </summary>
        private async Task<SyncResult> SubscribeCalendarNotifications(TCachedCalendar cachedCalendar)
        {
            var syncResult = new SyncResult();

            if (DirectSyncOn())
            {
                if (cachedCalendar.NextNotificationSubscriptionDateTime == null ||
                    cachedCalendar.NextNotificationSubscriptionDateTime < UtcDateTime.Now)
                {
                    var nextNotificationSubscriptionDateTime = cachedCalendar.NextNotificationSubscriptionDateTime ??
                                                               UtcDateTime.Now;
                    var notificationSubscriptionErrorCount = cachedCalendar.NotificationSubscriptionErrorCount;

                    LogSync("Start Subscribe Calendar Notifications");

                    try
                    {
                        // The same scheduling rule as for the account applies here, but it is
                        // stored per calendar. Each calendar keeps its own retry count and
                        // back-off.
                        nextNotificationSubscriptionDateTime =
                            nextNotificationSubscriptionDateTime.AddDays(SubscriptionRenewalDays);
                        notificationSubscriptionErrorCount = 0;

                        await SubscribeCalendarNotificationsProvider(cachedCalendar);
                        CheckCancelled();
                    }
                    catch (OperationCanceledException)
                    {
                        throw;
                    }
                    catch (Exception ex)
                    {
                        if (IsSubscriptionError(ex))
                        {
                            HandleUnexpectedSubscribeException(syncResult, ex, "Calendar: " + cachedCalendar.Name);

                            notificationSubscriptionErrorCount++;
                            nextNotificationSubscriptionDateTime =
                                GetNextRetryTime(notificationSubscriptionErrorCount);
                        }
                    }

                    using (var uow = new UnitOfWork(false, false, "SubscribeCalendarNotifications"))
                    {
                        using (var trans = uow.StartTransaction("SubscribeCalendarNotifications"))
                        {
                            cachedCalendar.NextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime;
                            cachedCalendar.NotificationSubscriptionErrorCount = notificationSubscriptionErrorCount;
                            mStorageManager.UpdateCalendar(trans, cachedCalendar);
                            trans.Commit();
                        }
                    }

                    LogSync("End Subscribe Calendar Notifications", null, syncResult);
                }
            }

            return syncResult;
        }

        protected virtual async Task SubscribeCalendarNotificationsProvider(TCachedCalendar cachedCalendar)
        {
        }

        /// <summary>
        /// The error is wrapped in SubscribeException before the global report, and no caller
        /// details are passed, unlike HandleUnexpectedSyncException.
        /// </summary>
        private void HandleUnexpectedSubscribeException(SyncResult syncResult, Exception ex, string actionDetails)
        {
            syncResult.AddError(this, ex, SyncAction.SubscribeNotifications, actionDetails);
            LogSync("SUBSCRIBE ERROR: " + ex.Message);

            GlobalExceptionHandler.HandleUnexpectedError(new SubscribeException(ex));
        }

        /// <summary>
        /// A new row has no expanded rows yet, so they are only added, not removed first.
        /// </summary>
        private void AddAppointmentAndExpanded(Transaction trans, TCachedAppointment appointment)
        {
            mStorageManager.AddAppointment(trans, appointment, GetProviderItemID(appointment.ProviderItem), GetProviderItemLastUpdated(appointment.ProviderItem));
            UpdateExpandedDataForAppointment(trans, appointment);
        }

        /// <summary>
        /// Expanded rows are deleted and rebuilt, so a changed recurrence or date never leaves
        /// stale instances behind.
        /// </summary>
        protected void UpdateAppointmentAndExpanded(Transaction trans, TCachedAppointment appointment)
        {
            mStorageManager.UpdateAppointment(trans, appointment, GetProviderItemID(appointment.ProviderItem), GetProviderItemLastUpdated(appointment.ProviderItem));
            mStorageManager.DeleteExpandedItems(trans, appointment.UniqueModelID.ID);
            UpdateExpandedDataForAppointment(trans, appointment);
        }

        /// <summary>
        /// A series adds one entry per instance inside the window. A single appointment adds
        /// itself.
        /// </summary>
        private void UpdateExpandedDataForAppointment(Transaction trans, TCachedAppointment appointment)
        {
            var appointmentToAdd = new List<IAppointment>();
            var expandedRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);
            // Pending deletes and hidden calendars produce no expanded rows. The same filter is
            // used in GetCalendarItems.
            if (appointment.IsInDateRange(expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime) &&
                (appointment.SyncOperation != SyncOperation.Delete) &&
                appointment.Calendar.Display)
            {
                if (appointment.RecurrenceType == RecurrenceType.Series)
                    appointmentToAdd.AddRange(appointment.ExpandReccurence(expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime));
                else
                    appointmentToAdd.Add(appointment);

            }

            foreach (var item in appointmentToAdd)
            {
                mStorageManager.AddCIExpanded(trans, item);
            }
        }

        /// <summary>
        /// Expanded rows are removed before the appointment so that no orphaned instances remain.
        /// </summary>
        private void DeleteAppointmentAndExpanded(Transaction trans, TCachedAppointment oldAppointment)
        {
            mStorageManager.DeleteExpandedItems(trans, oldAppointment.UniqueModelID.ID);
            mStorageManager.DeleteAppointment(trans, oldAppointment);
        }

        /// <summary>
        /// Returns null when no appointment or contact matches the model ID.
        /// </summary>
        public ICalendarItem GetCalendarItem(UniqueModelID uniqueModelID)
        {
            ICalendarItem calendarItem = null;

            using (var uow = new UnitOfWork(true, false, "GetCalendarItem"))
            {
                var cachedAppointment = mStorageManager.GetAppointment(uow, uniqueModelID);

                if (cachedAppointment != null)
                {
                    // An occurrence ID on a series resolves to that single instance. A missing
                    // instance is reported but not thrown, and the lookup then falls through to
                    // contacts.
                    if ((cachedAppointment.RecurrenceType == RecurrenceType.Series) &&
                        uniqueModelID.IsRecurrenceOccurence)
                    {
                        calendarItem = cachedAppointment.GetOccurrence(uniqueModelID.InstanceID.Value);
                        if (calendarItem == null)
                        {
                            var ex = new Exception("Item not found in expanding recurrence");
                            // The instance time and a time one second later are attached, together
                            // with the series' recurrence data, for the error report.
                            ex.Data.Add("startDate", ((TZDateTime)uniqueModelID.InstanceID.Value).ToString("dd-MM-yyyyTHH:mm:sszzz"));
                            ex.Data.Add("endDate", ((TZDateTime)uniqueModelID.InstanceID.Value).AddSeconds(1).ToString("dd-MM-yyyyTHH:mm:sszzz"));
                            ex.Data.Add("recurrenceData", cachedAppointment.GetRecurrenceDebugData());
                            GlobalExceptionHandler.HandleUnexpectedError(ex);
                        }
                    }
                    else
                        calendarItem = cachedAppointment;
                }

                // Reached when no appointment has this ID, or when the occurrence could not be
                // found.
                if (calendarItem == null)
                {
                    var cachedContact = mStorageManager.GetContact(uow, uniqueModelID);

                    if (cachedContact != null)
                    {
                        // For a contact the instance ID is the birthday date, so the lookup
                        // expands exactly one day from it.
                        var startDate = (TZDateTime)uniqueModelID.InstanceID.Value;
                        // Birthday sync is not checked here, unlike GetCalendarItems for contacts.
                        // FirstOrDefault gives null when nothing falls on that day.
                        calendarItem = cachedContact.ExpandBirthdays(startDate.ToUtcDateTime(), startDate.AddDays(1).ToUtcDateTime(), mApplicationSettings.BirthdayReminderInMinutes, AccountType)
                            .FirstOrDefault();
                    }

               
                }

                return calendarItem;
            }
        }

        /// <summary>
        /// Returns whatever the storage manager finds for the ID, without checking permissions or
        /// whether the ID points to an occurrence.
        /// </summary>
        public IAppointment GetAppointmentByModelId(UniqueModelID modelId)
        {
            using (var uow = new UnitOfWork(false, false, "GetAppointmentByModelId"))
            {
                return mStorageManager.GetAppointment(uow, modelId);
            }
        }

        /// <summary>
        /// The full security info is read, the token is replaced, and the info is written back
        /// through the setter so that it is persisted.
        /// </summary>
        protected void OnTokenRefresh(OAuth2AccessToken newToken)
        {
            var securityInfo = mAccountSecurityInfo;
            securityInfo.OAuth2AccessToken = newToken;
            mAccountSecurityInfo = securityInfo;
        }

        /// <summary>
        /// Nothing is written when the value does not change.
        /// </summary>
        public void SetCalendarDisplay(Guid calendarID, bool newDisplay)
        {
            using (var uow = new UnitOfWork(false, false, "SetCalendarDisplay"))
            {
                var calendar = mStorageManager.GetCalendar(uow, calendarID);
                if (calendar.Display != newDisplay)
                {
                    using (var trans = uow.StartTransaction("SetCalendarDisplay"))
                    {
                        calendar.Display = newDisplay;
                        mStorageManager.UpdateCalendar(trans, calendar);

                        // Hiding a calendar removes its expanded rows. Showing it expands again
                        // from the stored appointments.
                        if (!newDisplay)
                            mStorageManager.DeleteExpandedForCalendar(trans, calendarID);
                        else
                            ExpandCalendar(trans, calendarID);

                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Nothing is written when the category does not change.
        /// </summary>
        public void SetCalendarCategoryID(Guid calendarID, int categoryID)
        {
            using (var uow = new UnitOfWork(false, false, "SetCalendarCategoryID"))
            {
                var calendar = mStorageManager.GetCalendar(uow, calendarID);
                if (calendar.CategoryID != categoryID)
                {
                    using (var trans = uow.StartTransaction("SetCalendarCategoryID"))
                    {
                        calendar.CategoryID = categoryID;
                        mStorageManager.UpdateCalendar(trans, calendar);

                        // The expanded rows are rebuilt because they carry the calendar category.
                        mStorageManager.DeleteExpandedForCalendar(trans, calendarID);
                        ExpandCalendar(trans, calendarID);
                        trans.Commit();
                    }
                }
            }
        }

        private void ExpandCalendar(Transaction trans, Guid calendarID)
        {

            var expandedRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);
            // All appointments in the range are fetched, not just this calendar's. AddIfNotExists
            // keeps rows that already exist from being duplicated.
            var appointmentsInRange = mStorageManager.GetAppointmentsInRange(trans.UnitOfWork, expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime);
            // GetCalendarItems drops hidden calendars and pending deletes from this list, so those
            // produce no rows.
            var expandedAppointments = GetCalendarItems(appointmentsInRange, expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime);
            foreach (var appointment in expandedAppointments)
            {
                mStorageManager.AddIfNotExistsCIExpanded(trans, appointment);
            }
        }

        /// <summary>
        /// Setting the flag first is what lets ExpandContacts produce rows: GetCalendarItems for
        /// contacts returns nothing while the flag is off.
        /// </summary>
        public void SetSyncBirthdays(bool syncBirthdays)
        {
            using (var uow = new UnitOfWork(false, false, "SetSyncBirthdays"))
            {
                // SyncContactsBirthdays is set before the transaction is opened, and its setter
                // commits right away in its own unit of work.
                if (SyncContactsBirthdays != syncBirthdays)
                {
                    SyncContactsBirthdays = syncBirthdays;

                    using (var trans = uow.StartTransaction("SetSyncBirthdays"))
                    {
                        if (!syncBirthdays)
                            mStorageManager.DeleteExpandedForContacts(trans, this.AccountID);
                        else
                            ExpandContacts(trans);
                        trans.Commit();
                    }
                }

            }
        }

        /// <summary>
        /// Only the flag is stored. The expanded rows are not rebuilt, unlike SetCalendarDisplay
        /// and SetCalendarCategoryID.
        /// </summary>
        public void SetCalendarHideOnWidget(Guid calendarID, bool hideOnWidget)
        {
            using (var uow = new UnitOfWork(false, false, "SetCalendarHideOnWidget"))
            {
                var calendar = mStorageManager.GetCalendar(uow, calendarID);
                if (calendar.HideOnWidget != hideOnWidget)
                {
                    using (var trans = uow.StartTransaction("SetCalendarHideOnWidget"))
                    {
                        calendar.HideOnWidget = hideOnWidget;
                        mStorageManager.UpdateCalendar(trans, calendar);
                        trans.Commit();
                    }

                }
            }
        }

        /// <summary>
        /// All of the account's contacts are read, and GetCalendarItems keeps only those in the
        /// window while birthday sync is on.
        /// </summary>
        private void ExpandContacts(Transaction trans)
        {
            var expandedRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);
            var allContacts = mStorageManager.GetContacts(trans.UnitOfWork);

            var expandedContacts = GetCalendarItems(allContacts, expandedRange.UtcExpandedStartDateTime, expandedRange.UtcExpandedEndDateTime);
            foreach (var birthday in expandedContacts)
            {
                mStorageManager.AddIfNotExistsCIExpanded(trans, birthday);
            }
        }

        /// <summary>
        /// Only the newly added part of the window, from the old end to the new end, is expanded.
        /// AddIfNotExists tolerates overlap.
        /// </summary>
        public void UpdateExpandedData(UtcDateTime oldRangeEnd, UtcDateTime newRangeEnd)
        {
            // For example, when a window ending at day 30 is extended to day 60, only items that
            // fall between day 30 and day 60 are expanded.
            var fromDate = oldRangeEnd;
            var toDate = newRangeEnd;

            using (var uow = new UnitOfWork(false, false, "UpdateExpandedData"))
            {

                var appointmentsInRange = mStorageManager.GetAppointmentsInRange(uow, fromDate, toDate);
                // All contacts are read, because birthdays repeat. GetCalendarItems filters them
                // by the new part of the window.
                var allContacts = mStorageManager.GetContacts(uow);

                var expandedAppointments = GetCalendarItems(appointmentsInRange, fromDate, toDate);
                var expandedContacts = GetCalendarItems(allContacts, fromDate, toDate);

                using (var trans = uow.StartTransaction("UpdateExpandedData"))
                {

                    foreach (var cachedAppointment in expandedAppointments)
                    {
                        mStorageManager.AddIfNotExistsCIExpanded(trans, cachedAppointment);
                    }

                    foreach (var birthday in expandedContacts)
                    {
                        mStorageManager.AddIfNotExistsCIExpanded(trans, birthday);
                    }

                    trans.Commit();
                }
            }

        }

        /// <summary>
        /// A null list gives an empty result.
        /// </summary>
        protected List<IAppointment> GetCalendarItems(List<TCachedAppointment> appointments, UtcDateTime dayStartDate, UtcDateTime dayEndDate)
        {
            // Uses the same filter and expansion as UpdateExpandedDataForAppointment, applied to a
            // list of appointments.
            var expandedAppointments = new List<IAppointment>();
            if (appointments != null)
            {
                // ToList is prevent ArgumentOutOfRangeException after expanding one calendaritem
                foreach (var appointment in appointments.Where(a => a.IsInDateRange(dayStartDate, dayEndDate) &&
                                                                    (a.SyncOperation != SyncOperation.Delete) &&
                                                                    a.Calendar.Display).ToList())
                {
                    // A series adds each instance inside the range, and any other appointment adds
                    // itself once.
                    if (appointment.RecurrenceType == RecurrenceType.Series)
                        expandedAppointments.AddRange(appointment.ExpandReccurence(dayStartDate, dayEndDate));
                    else
                        expandedAppointments.Add(appointment);
                }
            }

            return expandedAppointments;
        }

        protected List<Birthday> GetCalendarItems(List<TCachedContact> contacts, UtcDateTime dayStartDate, UtcDateTime dayEndDate)
        {
 

            var expandedBirthdays = new List<Birthday>();
            // While birthday sync is off this always returns an empty list.
            if (contacts != null && SyncContactsBirthdays)
            {
                // Only the local parameter is reassigned, so the caller's list is not changed.
                contacts = contacts.Where(c => (c.IsInDateRange(dayStartDate, dayEndDate, AccountType))).ToList();
                foreach (var contact in contacts)
                {
                    expandedBirthdays.AddRange(contact.ExpandBirthdays(dayStartDate, dayEndDate, mApplicationSettings.BirthdayReminderInMinutes, AccountType));
                }

            }
            return expandedBirthdays;
        }

        /// <summary>
        /// The body has no await, so the search completes before the task is returned. It queries
        /// the local contact store for this account, limited to maxResults.
        /// </summary>
        public virtual async Task<List<MeetingPerson>> SearchMeetingContacts(String searchText, int maxResults)
        {
            using (var uow = new UnitOfWork(true, false, "SearchMeetingContacts"))
            {
                return uow.ContactItems.Search(AccountID, searchText, maxResults);
            }
        }

        /// <summary>
        /// The format is "SYNC &lt;type&gt; - [calendar - ]msg (added,updated,deleted)".
        /// </summary>
        protected void LogSync(String msg, TCachedCalendar calendar = null, SyncResult syncResult = null)
        {
            // For example, with calendar "Work" and a result of 2 added, 1 updated and 0 deleted,
            // the line reads "SYNC <type> - Work - End Send Calendar (2,1,0)".
            var logMsg = "SYNC " + this.AccountType.ToString() + " - ";

            if (calendar != null)
                logMsg += calendar.Name + " - ";

            logMsg += msg;

            if (syncResult != null)
            {
                logMsg += $" ({syncResult.Added},{syncResult.Updated},{syncResult.Deleted})";
            }
            Logger.LogDebug(Module.SyncDebug, logMsg);
        }

        /// <summary>
        /// Clearing the sync states and the contacts update time makes the next sync fetch
        /// everything from the provider again. Cached items are kept.
        /// </summary>
        public void ResetHistory()
        {
            // The receive attempt times are not cleared, so background throttling still applies to
            // the next sync.
            using (var uow = new UnitOfWork(false, false, "ResetHistory"))
            {
                var calendarList = mStorageManager.GetCalendars(uow);

                using (var trans = uow.StartTransaction("ResetHistory"))
                {
                    // The contact sync state, the contacts update time and every calendar's
                    // SyncState are all written in this transaction.
                    this.UpdateLastContactsSyncState(trans, null);
                    UpdateLastContactsUpdateTime(trans, null);
                    foreach (var calendar in calendarList)
                    {
                        calendar.SyncState = null;
                        mStorageManager.UpdateCalendar(trans, calendar);
                    }

                    trans.Commit();
                }

            }
        }


    }
}
