/*
 * Keeps one calendar account's local cache in step with a remote calendar provider. Subclasses
 * supply the provider calls through the abstract members, and this base stores the account,
 * calendars, appointments and contacts through mStorageManager, along with a table of expanded
 * occurrences and birthdays for the current date range. Local edits change the cached rows and
 * their expanded rows at once. Sync checks the credentials, refreshes the calendar list, sends
 * pending appointment changes and receives new ones per displayed calendar, receives contacts and
 * renews push subscriptions. The account row in mAccountEntity and the account binding of
 * mStorageManager are set by Create or Load, which must come first, and a new account reaches the
 * database only when Init runs after Create.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.Model.Updates;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using System.Runtime.CompilerServices;
using XCalendarApp.SQLite;
using XCalendarApp.SQLite.Entities;
using BraneLin.Apps.Common.Net.Connectivity;
using XCalendarApp.Common.Settings;
using System.Threading;
using XCalendarApp.Common.Logging;
using System.Threading.Tasks;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Json;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Common.Notifications;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.CalendarPushNotifications;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.ProviderBase.Data;
using XCalendarApp.Queries;
using XCalendarApp.Queries.Debug;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Each cached type is paired with the provider's own item type: the cached calendar,
    /// appointment and contact wrap a provider item that subclasses read and write. The new()
    /// constraints let this class create cached calendars, appointments and contacts itself, both
    /// when the user adds an appointment and when items arrive from the provider.
    /// </summary>
    public abstract class AccountProviderBase<TCachedCalendar, TProviderCalendarItem,
        TCachedAppointment, TProviderAppointmentItem, TCachedContacts, TCachedContact, TProviderContactItem, TAppointmentDbData, TAccountOptions> : ICalendarAccount
        where TCachedCalendar : CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
        where TCachedAppointment : CachedAppointment<TProviderAppointmentItem>, new()
        where TCachedContacts : CachedContacts<TCachedContact, TProviderContactItem>, new()
        where TCachedContact : CachedContact<TProviderContactItem>, new()
        where TAppointmentDbData : AppointmentDbData<TProviderAppointmentItem>, new() 
        where TAccountOptions : class, IAccountOptions, new()
    {
        public const int FullSyncIntervalMinutes = 15;
        /// <summary>
        /// This is one day in minutes. WithinMinutes falls back to it when it is handed an interval
        /// of zero, so a zero background interval still limits background receives to about one per
        /// day.
        /// </summary>
        public const int ContactSyncIntervalMinutes = 1440;
        /// <summary>
        /// Sync assigns this only when the run was not cancelled by that point, so a cancelled run
        /// leaves the previous result in place. It is null until the first sync completes.
        /// </summary>
        private AccountSyncResult mLastSyncResult;
        /// <summary>
        /// This is non-null only between Create and Init, and holds the calendars built from the
        /// provider list that are not stored yet. At every other time it is null, so Calendars
        /// reads from the database.
        /// </summary>
        private List<ICalendar> mCalendars;
        private TCachedContacts mContacts;
        /// <summary>
        /// Subclasses may replace or adjust this. The base constructor starts every account with
        /// birthdays from contacts switched on.
        /// </summary>
        protected AccountSupportsFeatures mSupportedFeatures;
        /// <summary>
        /// This is the account row that every account property reads and writes. It is set by
        /// CreateAccountEntity or Load, so no property works before one of them has run. Changes
        /// reach the database through StoreAccountEntity or through the Update... helpers.
        /// </summary>
        private AccountData mAccountEntity;
        /// <summary>
        /// This is bound to a single account by its Init(accountID) call in CreateAccountEntity and
        /// Load. Every calendar, appointment, contact and expanded-row read or write in this class
        /// goes through it for that account.
        /// </summary>
        protected IStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContact, TProviderContactItem> mStorageManager;
        protected readonly IServiceProvider _serviceProvider;
        protected readonly IExpandedDataManager _expandedDataManager;
        private readonly IMediator _mediator;
        private readonly IXTimeZoneHelper _xTimeZoneHelper;
        protected readonly ApplicationSettings _applicationSettings;

        /// <summary>
        /// The account type is written into a new account row, prefixes every sync log line, and is
        /// passed to the contact birthday expansion and range checks.
        /// </summary>
        public abstract AccountType AccountType { get; }

        /// <summary>
        /// This is asked with credentials before they are stored (Create, UpdateSecurityInfo) and
        /// again at the start of every sync. Its ProviderAccountID decides whether the credentials
        /// belong to this account.
        /// </summary>
        protected abstract Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo);
        /// <summary>
        /// This is used both for the first set of calendars in Create and for adding, updating and
        /// removing calendars in SyncCalendarList. Each entry's CalendarID is matched against
        /// ProviderCalendarID.
        /// </summary>
        protected abstract Task<ProviderCalendarList<TProviderCalendarItem>> GetProviderCalendarList();

        /// <summary>
        /// The item returned here replaces the appointment's ProviderItem. The provider ID and
        /// last-updated value stored with the row are then taken from the provider's answer, not
        /// from local data.
        /// </summary>
        protected abstract Task<TProviderAppointmentItem> SyncSendAppointmentAddToProvider(TCachedAppointment appointment);
        protected abstract Task<TProviderAppointmentItem> SyncSendAppointmentUpdateToProvider(TCachedAppointment appointment);
        /// <summary>
        /// The cached row is deleted only after this returns. If it throws, the appointment stays
        /// marked for deletion and is sent again on a later sync.
        /// </summary>
        protected abstract Task SyncSendAppointmentDeleteFromProvider(TCachedAppointment appointment);

        /// <summary>
        /// The two occurrence calls get the occurrence's own fields. The caller removes that
        /// occurrence from the pending list only after the call returns.
        /// </summary>
        protected abstract Task SyncSendAppointmentOccurrenceUpdateToProvider(TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields);
        protected abstract Task SyncSendAppointmentOccurrenceDeleteFromProvider(TCachedAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields);

        /// <summary>
        /// This writes its counts and update ranges into the syncResult it is given, which
        /// SyncReceiveCalendar returns. It is only called after the receive attempt time has been
        /// stored.
        /// </summary>
        protected abstract Task SyncReceiveCalendarFromProvider(TCachedCalendar cachedCalendar, SyncResult syncResult);
        /// <summary>
        /// This is called only when IsSyncReceiveContactsAllowed agrees, after
        /// LastContactsReceiveAttempt has been committed.
        /// </summary>
        protected abstract Task SyncReceiveContactsFromProvider(SyncResult syncResult);

        /// <summary>
        /// The provider ID is the key for finding a cached appointment again on receive, and is
        /// stored together with the last-updated value on every add and update of an appointment
        /// row.
        /// </summary>
        public abstract string GetProviderItemID(TProviderAppointmentItem item);
        public abstract string GetProviderItemLastUpdated(TProviderAppointmentItem item);

        /// <summary>
        /// These are the contact counterparts. They are used to look up cached contacts and are
        /// stored with each contact row on add and update.
        /// </summary>
        public abstract string GetProviderItemID(TProviderContactItem item);
        public abstract string GetProviderItemLastUpdated(TProviderContactItem item);

        protected ApplicationSettings mApplicationSettings
        {
            get { return _applicationSettings; }
        }

        /// <summary>
        /// While the account is new, nothing is written, because the row does not exist yet.
        /// Changes to the entity stay in memory and go into the database with the insert that Init
        /// performs. After that, every call writes the whole entity in its own committed
        /// transaction.
        /// </summary>
        private void StoreAccountEntity()
        {
            if (!mAccountEntity.IsNew)
            {
                using (var unitOfWork = new UnitOfWork(false, false, "StoreAccountEntity"))
                using (var trans = unitOfWork.StartTransaction("StoreAccountEntity"))
                {
                    mStorageManager.UpdateAccount(trans, mAccountEntity);
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// A unit of work on the calendar database for a subclass's own reads and writes.
        /// </summary>
        protected IUnitOfWork GetUnitOfWork([CallerMemberName] string caller = null)
        {
            return new UnitOfWork(false, false, caller);
        }

        public Guid AccountID
        {
            get { return mAccountEntity.AccountID; }
        }

        /// <summary>
        /// The getter reads the in-memory entity. The setter writes it straight through
        /// StoreAccountEntity, which CheckAccountStatus relies on when the provider reports a new
        /// address.
        /// </summary>
        public string ProviderAccountEMail
        {
            get
            {
                return mAccountEntity.ProviderAccountEMail;
            }
            protected set
            {
                mAccountEntity.ProviderAccountEMail = value;
                StoreAccountEntity();
            }
        }

        public string ProviderAccountID
        {
            get
            {
                return mAccountEntity.ProviderAccountID;
            }
        }

        public string AccountDescription
        {
            get { return mAccountEntity.AccountDescription; }
        }

        /// <summary>
        /// The setter only stores the flag in its own transaction and leaves the expanded birthday
        /// rows alone. SetSyncBirthdays changes the flag and also removes or adds those rows.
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

        public UtcDateTime? LastContactsUpdateTime
        {
            get { return mAccountEntity.LastContactsUpdateTime; }
        }
        /// <summary>
        /// Unlike the property setters, this helper and the Update... helpers below write through
        /// the caller's transaction and commit nothing. The change is stored together with the
        /// caller's other writes or not at all.
        /// </summary>
        protected void UpdateLastContactsUpdateTime(ITransaction trans, UtcDateTime? lastContactsUpdateTime)
        {
            mAccountEntity.LastContactsUpdateTime = lastContactsUpdateTime;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }
        public string LastContactsSyncState
        {
            get { return mAccountEntity.LastContactsSyncState; }
        }
        /// <summary>
        /// This is cleared by ResetHistory, together with the contacts update time and every
        /// calendar's sync state.
        /// </summary>
        protected void UpdateLastContactsSyncState(ITransaction trans, string syncState)
        {
            mAccountEntity.LastContactsSyncState = syncState;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }
        public UtcDateTime? LastContactsReceiveAttempt
        {
            get { return mAccountEntity.LastContactsReceiveAttempt; }
        }
        /// <summary>
        /// SyncReceiveContacts sets this to the current time before contacting the provider, and
        /// IsSyncReceiveContactsAllowed compares against it.
        /// </summary>
        protected void UpdateLastContactsReceiveAttempt(ITransaction trans, UtcDateTime? lastContactsReceiveAttempt)
        {
            mAccountEntity.LastContactsReceiveAttempt = lastContactsReceiveAttempt;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        public UtcDateTime? NextNotificationSubscriptionDateTime
        {
            get { return mAccountEntity.NextNotificationSubscriptionDateTime; }
        }
        /// <summary>
        /// This is written by SubscribeAccountNotifications after each attempt, whether it
        /// succeeded or failed, together with the error count.
        /// </summary>
        protected void UpdateNextNotificationSubscriptionDateTime(ITransaction trans, UtcDateTime nextNotificationSubscriptionDateTime)
        {
            mAccountEntity.NextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        public int NotificationSubscriptionErrorCount
        {
            get { return mAccountEntity.NotificationSubscriptionErrorCount; }
        }
        /// <summary>
        /// The count is reset to zero on success and raised by one per subscription error.
        /// GetNextRetryTime turns it into a back-off delay.
        /// </summary>
        protected void UpdateNotificationSubscriptionErrorCount(ITransaction trans, int notificationSubscriptionErrorCount)
        {
            mAccountEntity.NotificationSubscriptionErrorCount = notificationSubscriptionErrorCount;
            mStorageManager.UpdateAccount(trans, mAccountEntity);
        }

        /// <summary>
        /// Options are kept as JSON text in the account row. Each read decodes a new object, so
        /// changing the returned object has no effect until it is assigned back. An empty or null
        /// string gives null. The setter only changes the in-memory entity, so the value is stored
        /// with the next write of the account row, for example the insert in Init.
        /// </summary>
        public virtual TAccountOptions AccountOptions
        {
            get
            {
                if (!string.IsNullOrEmpty(mAccountEntity.AccountOptions))
                    return JsonUtility.DecodeJson<TAccountOptions>(mAccountEntity.AccountOptions);
                return default(TAccountOptions);
            }
            set
            {
                mAccountEntity.AccountOptions = value == null ? null : JsonUtility.EncodeJson(value);
            }
        }
        /// <summary>
        /// Each read asks the storage manager again for the security info of the current account
        /// entity.
        /// </summary>
        public AccountSecurityInfo AccountSecurityInfo
        {
            get
            {
                return mAccountSecurityInfo;
            }
        }
        /// <summary>
        /// The getter asks the storage manager every time. The setter hands the value to the
        /// storage manager and then stores the account row, which does nothing while the account is
        /// still new.
        /// </summary>
        protected AccountSecurityInfo mAccountSecurityInfo
        {
            get
            {
                return mStorageManager.GetAccountSecurityInfo(mAccountEntity);
            }
            set
            {
                mStorageManager.SetAccountSecurityInfo(mAccountEntity, value);
                StoreAccountEntity();
            }
        }

        public SyncResult LastSyncResult { get { return mLastSyncResult; } }

        /// <summary>
        /// While Create's freshly built calendars are pending this returns them. Otherwise each
        /// read loads a new list from the database through GetCalendars and does not keep it.
        /// </summary>
        public List<ICalendar> Calendars
        {
            get
            {
                if (mCalendars == null)
                {
                    return GetCalendars();
                }
                return mCalendars;
            }
        }

        public IAccountSupportsFeatures SupportedFeatures
        {
            get { return mSupportedFeatures; }
        }

        /// <summary>
        /// Each Sync call replaces this token. CheckCancelled and the scope contexts read it.
        /// Before the first sync it is CancellationToken.None, which never cancels.
        /// </summary>
        protected CancellationToken mCancellationToken = CancellationToken.None;

        /// <summary>
        /// The constructor only stores its dependencies and prepares empty state. No account is
        /// bound until Create or Load runs.
        /// </summary>
        public AccountProviderBase(IServiceProvider serviceProvider, IStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContact, TProviderContactItem> storageManager,
            IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        {
            _serviceProvider = serviceProvider;
            mStorageManager = storageManager;
            _expandedDataManager = expandedDataManager;
            _mediator = mediator;
            _xTimeZoneHelper = xTimeZoneHelper;
            _applicationSettings = applicationSettings;
            mCalendars = null;
            mContacts = new TCachedContacts();
            mLastSyncResult = null;
#pragma warning disable 618
            // BirthdaysFromContacts is marked obsolete, which is why warning 618 is suppressed
            // around this initialiser.
            mSupportedFeatures = new AccountSupportsFeatures() { BirthdaysFromContacts = true };
#pragma warning restore 618
        }

        /// <summary>
        /// Creating an account runs in this order: prepare a scope for the given credentials, build
        /// the account entity from the provider's account info, then build the initial calendars
        /// from the provider's list. Nothing is written to the database here. Init must follow to
        /// insert the account and calendars.
        /// </summary>
        public async Task Create(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
        {
            using var scope = _serviceProvider.CreateScope();
            await CreateSecurityScope(scope.ServiceProvider, accountSecurityInfo);
            // Hiermee zorgen we dat deze action niet de UI thread belast
            Task t = null;
            // The delegate only starts CreateAccountEntity and keeps its task. The work after its
            // first await continues on its own, so the task is awaited separately once
            // RunInBackground has returned.
            await ApplicationResponsiveness.RunInBackground(() =>
            {
                t = CreateAccountEntity(accountSecurityInfo, accountOptions as TAccountOptions);
            }, "Create");
            await t;

            // The calendars are kept in mCalendars so that Calendars, and through it
            // StoreNewAccountAndCalendars, can insert them when Init runs.
            mCalendars = (await CreateInitialCalendars()).ToList<ICalendar>();
        }

        /// <summary>
        /// New credentials are checked against the provider first and only stored when they resolve
        /// to the same provider account ID. Credentials for another account throw a localized
        /// AccountSecurityInfoException and leave the stored credentials as they were.
        /// </summary>
        public async Task UpdateSecurityInfo(AccountSecurityInfo accountSecurityInfo)
        {
            using var scope = _serviceProvider.CreateScope();
            await CreateSecurityScope(scope.ServiceProvider, accountSecurityInfo);
            var accountInfo = await CheckProviderAccountInfo(accountSecurityInfo);
            if (ProviderAccountID == accountInfo.ProviderAccountID)
                mAccountSecurityInfo = accountSecurityInfo;
            else
                throw new AccountSecurityInfoException(Localizer.GetString("AccountSecurityInfoMismatch"));
        }

        /// <summary>
        /// This throws before anything is built if there is no network, and throws whatever
        /// CheckProviderAccountInfo throws for bad credentials. In both cases mAccountEntity stays
        /// unset.
        /// </summary>
        private async Task CreateAccountEntity(AccountSecurityInfo accountSecurityInfo, TAccountOptions accountOptions)
        {
            NetworkConnection.CheckNetworkAvailable();
            var accountInfo = await CheckProviderAccountInfo(accountSecurityInfo);
            Guid accountID = Guid.NewGuid();
            // The storage manager must know the account before mAccountSecurityInfo is assigned,
            // because that setter goes through it.
            mStorageManager.Init(accountID);
            // IsNew is true here, so the two assignments below only change memory:
            // StoreAccountEntity skips new accounts, and the row is inserted later by Init.
            mAccountEntity = new AccountData()
            {
                IsNew = true,
                AccountID = accountID,
                AccountType = this.AccountType,
                ProviderAccountID = accountInfo.ProviderAccountID,
                ProviderAccountEMail = accountInfo.ProviderAccountEMail,
                AccountDescription = accountInfo.DefaultAccountDescription,
                SyncContactsBirthdays = true
            };
            AccountOptions = accountOptions;
            mAccountSecurityInfo = accountSecurityInfo;
        }

        /// <summary>
        /// One cached calendar is built per provider entry and none is stored. A calendar whose
        /// default category is the birthday category is hidden by default and gets the default
        /// birthday category ID instead.
        /// </summary>
        private async Task<List<TCachedCalendar>> CreateInitialCalendars()
        {
            var providerCalendarList = await GetProviderCalendarList();

            var calendars = new List<TCachedCalendar>();
            foreach (var calendarInfo in providerCalendarList)
            {
                var cachedCalendar = new TCachedCalendar();
                cachedCalendar.NewFromProvider(calendarInfo.CalendarID, calendarInfo.ProviderItem);
                cachedCalendar.CategoryID = calendarInfo.DefaultCategoryID;
                cachedCalendar.Name = calendarInfo.Name;
                cachedCalendar.TimeZoneId = calendarInfo.TimezoneId;
                cachedCalendar.Display = calendarInfo.DefaultCategoryID != Categories.BirthdayCategoryID; // Verjaardagslijsten standaard niet displayen
                if (cachedCalendar.CategoryID == Categories.BirthdayCategoryID) cachedCalendar.CategoryID = Categories.BirthdayCategoryDefaultID; // Als de categorie verjaardagen is toch default geven, omdat deze apart afgehandeld moet worden
                calendars.Add(cachedCalendar);
            }

            return calendars;
        }

        /// <summary>
        /// The name is matched against every part of the localized pattern string split on '|'. A
        /// name that contains any part gives the birthday category; any other name gives the
        /// personal default category. The name is lower-cased and the comparison also ignores case,
        /// so the casing of the patterns makes no difference.
        /// </summary>
        protected int GetCalendarCategoryIDFromName(string calendarName)
        {
            calendarName = calendarName.ToLower();
            var verjaardagsLijstPatterns = Localizer.GetString("VerjaardagPatterns").Split('|');
            foreach (var verjaardagsLijstPattern in verjaardagsLijstPatterns)
            {
                if (calendarName.Contains(verjaardagsLijstPattern, StringComparison.CurrentCultureIgnoreCase))
                    return Categories.BirthdayCategoryID;
            }
            return Categories.PersonalCategoryDefaultID;
        }

        /// <summary>
        /// This binds the storage manager to the account first, because GetAccount reads through
        /// that binding. It returns this so the call can be chained, for example with Init.
        /// </summary>
        public IAccount Load(Guid accountID)
        {
            mStorageManager.Init(accountID);
            mAccountEntity = mStorageManager.GetAccount();
            return this;
        }

        /// <summary>
        /// Only a new account is stored here. Clearing mCalendars afterwards makes Calendars read
        /// the stored calendars from the database from then on. For a loaded account the call does
        /// nothing in this base class.
        /// </summary>
        public virtual void Init()
        {
            if (mAccountEntity.IsNew)
            {
                StoreNewAccountAndCalendars();

                mAccountEntity.IsNew = false;
                mCalendars = null;
            }
        }

        /// <summary>
        /// The account row and all pending calendars are inserted in one transaction, so a failure
        /// leaves neither in the database and IsNew stays true.
        /// </summary>
        private void StoreNewAccountAndCalendars()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "StoreNewAccountAndCalendars"))
            using (var trans = unitOfWork.StartTransaction("StoreNewAccountAndCalendars"))
            {
                mStorageManager.AddAccount(trans, mAccountEntity);
                // At this point Calendars returns the list kept by Create, since mCalendars is
                // still set.
                foreach (TCachedCalendar cachedCalendar in this.Calendars)
                {
                    mStorageManager.AddNewCalendar(trans, cachedCalendar);
                }

                trans.Commit();
            }
        }

        public void Preload()
        {
            mStorageManager.Preload();
        }

        /// <summary>
        /// Every calendar of the account is deleted and then the account row, all in one committed
        /// transaction.
        /// </summary>
        public void Remove()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "Remove"))
            using (var trans = unitOfWork.StartTransaction("Remove"))
            {
                foreach (var cachedCalendar in mStorageManager.GetCalendars(unitOfWork))
                {
                    mStorageManager.DeleteCalendar(trans, cachedCalendar.CalendarID);
                }
                mStorageManager.DeleteAccount(trans, this.AccountID);
                trans.Commit();
            }
        }


        public List<ICalendar> GetCalendars()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetCalendars"))
            {
                return mStorageManager.GetCalendars(unitOfWork).ToList<ICalendar>();
            }
        }

        /// <summary>
        /// The input is checked before anything is built. The calendar must allow adds, recurrence
        /// info is only accepted on a series, and the pattern is corrected for the provider before
        /// it is validated. The appointment row and its expanded rows are stored in one
        /// transaction, and the returned range covers the new appointment's fields.
        /// </summary>
        public UpdateRange AddAppointment(ICalendar calendar, IAppointmentFields appointmentFields, out UniqueModelID newModelId)
        {
            if (!(calendar.IsAddAllowed)) throw new ArgumentException("No Add allowed in calendar"); ;
            var recurrenceInfo = appointmentFields.RecurrenceInfo;
            if (recurrenceInfo != null)
            {
                if (appointmentFields.RecurrenceType != RecurrenceType.Series) throw new Exception("RecurrenceInfo only valid for Series");
                // The provider-specific correction runs before Validate, so validation checks the
                // pattern as it will be stored.
                CorrectProviderSpecificRecurrenceInfo(recurrenceInfo);
                if (!recurrenceInfo.Pattern.Validate(out string errorMessage)) throw new Exception("Error in recurrence: " + errorMessage);
            }
            var updateRange = new UpdateRange();

            var cachedCalendar = (TCachedCalendar)calendar;
            var appointment = new TCachedAppointment();
            appointment.NewFromUser(appointmentFields, AccountID, cachedCalendar);
            newModelId = appointment.UniqueModelID; // assign new id just in case it's needed by the calling party
            using (var unitOfWork = new UnitOfWork(false, false, "AddAppointment"))
            using (var trans = unitOfWork.StartTransaction("AddAppointment"))
            {
                AddAppointmentAndExpanded(trans, appointment);
                trans.Commit();
            }
            updateRange.AddAppointment(appointmentFields);
            return updateRange;
        }

        /// <summary>
        /// This is a hook for subclasses. The base version leaves the recurrence info as it is.
        /// </summary>
        protected virtual void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
        {
        }

        /// <summary>
        /// Only absolute monthly and absolute yearly patterns carry the exact-date flag. Every
        /// other pattern type passes through unchanged.
        /// </summary>
        protected void SetRecurrenceInfoExactDate(RecurrenceInfo recurrenceInfo, bool onlyExactDates)
        {
            var recurrencePatternBase = recurrenceInfo.Pattern;
            switch (recurrencePatternBase.PatternType)
            {
                case RecurrencePatternType.AbsoluteMonthly: ((RecurrencePatternAbsoluteMonthly)recurrencePatternBase).OnlyExactDates = onlyExactDates; break;
                case RecurrencePatternType.AbsoluteYearly: ((RecurrencePatternAbsoluteYearly)recurrencePatternBase).OnlyExactDates = onlyExactDates; break;
            }
        }

        /// <summary>
        /// The appointment is read and changed inside one unit of work, and written with its
        /// expanded rows in one transaction. The returned range is given both the values before the
        /// change and the new fields, so it covers the old and the new position of the item.
        /// </summary>
        public UpdateRange UpdateAppointment(UniqueModelID uniqueModelID, IAppointmentFields appointmentFields)
        {
            UpdateRange updateRange = new UpdateRange();
            using (var unitOfWork = new UnitOfWork(false, false, "UpdateAppointment"))
            {
                var existingAppointment = mStorageManager.GetAppointment(unitOfWork, uniqueModelID);
                if (!uniqueModelID.IsRecurrenceOccurence)
                {
                    // Either Edit or Respond permits the change. The debug data is attached to
                    // the exception to identify the item.
                    if (!existingAppointment.Enabled.IsSet(AppointmentSupportedType.Edit) && !existingAppointment.Enabled.IsSet(AppointmentSupportedType.Respond))
                    {
                        string debugData = _mediator.Send<DebugAppointmentDataQuery, string>(new DebugAppointmentDataQuery(uniqueModelID));
                        throw new ArgumentException("No edit of appointment allowed") { Data = { { "AppointmentDebugData", debugData } } };
                    }

                    // This adds the range of the stored appointment as it was, before Update
                    // changes it in place.
                    updateRange.AddAppointment(existingAppointment);

                    existingAppointment.Update(appointmentFields);

                    updateRange.AddAppointment(appointmentFields);
                }
                else
                {
                    // For an occurrence, InstanceID picks the occurrence out of the series. The
                    // permission check uses that occurrence's own flags, and the change is stored
                    // on the parent series.
                    var existingOccurence = existingAppointment.GetOccurrence(uniqueModelID.InstanceID.Value);
                    if (!existingOccurence.Enabled.IsSet(AppointmentSupportedType.Edit) && !existingOccurence.Enabled.IsSet(AppointmentSupportedType.Respond))
                    {
                        string debugData = _mediator.Send<DebugAppointmentDataQuery, string>(new DebugAppointmentDataQuery(uniqueModelID));
                        throw new ArgumentException("No edit of appointment occurrence allowed") { Data = { { "AppointmentDebugData", debugData } } };
                    }

                    updateRange.AddAppointment(existingOccurence);

                    existingAppointment.UpdateOccurence(uniqueModelID.InstanceID.Value, appointmentFields);
                    updateRange.AddAppointment(appointmentFields);
                }

                // The whole series row is written back and its expanded rows are rebuilt, whether
                // the whole appointment or only one occurrence changed.
                using (var trans = unitOfWork.StartTransaction("UpdateAppointment"))
                {
                    UpdateAppointmentAndExpanded(trans, existingAppointment);
                    trans.Commit();
                }
            }
            return updateRange;
        }

        /// <summary>
        /// A whole appointment is either removed locally at once or marked for deletion so
        /// SyncSendCalendar deletes it at the provider later. A single occurrence is removed from
        /// its series and the series is stored again. The returned range covers what disappeared,
        /// or everything when related series were also deleted.
        /// </summary>
        public UpdateRange DeleteAppointment(UniqueModelID uniqueModelID)
        {
            UpdateRange updateRange = new UpdateRange();
            using (var unitOfWork = new UnitOfWork(false, false, "DeleteAppointment"))
            {
                var existingAppointment = mStorageManager.GetAppointment(unitOfWork, uniqueModelID);
                if (!uniqueModelID.IsRecurrenceOccurence)
                {
                    if (!existingAppointment.Enabled.IsSet(AppointmentSupportedType.Delete))
                        throw new ArgumentException("No delete of appointment allowed");

                    updateRange.AddAppointment(existingAppointment);
                    // An appointment still waiting to be added has never reached the provider, so
                    // there is nothing to send. The row and its expanded rows are removed at once.
                    if (existingAppointment.SyncOperation == SyncOperation.ToBeAdded)
                    {
                        using (var trans = unitOfWork.StartTransaction("DeleteAppointment"))
                        {
                            DeleteAppointmentAndExpanded(trans, existingAppointment);
                            trans.Commit();
                        }
                    }
                    else
                    {
                        // After this mark, UpdateAppointmentAndExpanded drops the expanded rows
                        // and does not rebuild them, because expansion skips ToBeDeleted items.
                        // The appointment leaves every view while its row waits for the next send.
                        existingAppointment.SyncOperation = SyncOperation.ToBeDeleted;
                        using (var trans = unitOfWork.StartTransaction("DeleteAppointment"))
                        {
                            UpdateAppointmentAndExpanded(trans, existingAppointment);
                            trans.Commit();
                        }
                    }
                    // Subclasses may return other local series tied to this appointment. They are
                    // deleted locally without being sent, and the range widens to everything
                    // because their dates are not added one by one.
                    var sameIdSeries = GetSameIdSeries(existingAppointment);
                    if (sameIdSeries != null)
                    {
                        using (var trans = unitOfWork.StartTransaction("DeleteAppointment"))
                        {
                            foreach (var appointment in sameIdSeries)
                            {
                                DeleteAppointmentAndExpanded(trans, appointment);
                            }
                            trans.Commit();
                        }
                        updateRange = UpdateRange.All;
                    }
                }
                else
                {
                    // The occurrence is looked up before deletion so its range can be reported,
                    // then DeleteOccurence changes the parent series, which is stored with rebuilt
                    // expanded rows.
                    var existingOccurence = existingAppointment.GetOccurrence(uniqueModelID.InstanceID.Value);
                    if (!existingOccurence.Enabled.IsSet(AppointmentSupportedType.Delete))
                        throw new ArgumentException("No delete of appointment occurence allowed");

                    updateRange.AddAppointment(existingOccurence);
                    existingAppointment.DeleteOccurence(uniqueModelID.InstanceID.Value);
                    using (var trans = unitOfWork.StartTransaction("DeleteAppointment"))
                    {
                        UpdateAppointmentAndExpanded(trans, existingAppointment);
                        trans.Commit();
                    }
                }
            }
            return updateRange;
        }

        /// <summary>
        /// This is a hook for subclasses. Null means no related series, which DeleteAppointment
        /// checks before deleting anything more.
        /// </summary>
        protected virtual List<TCachedAppointment> GetSameIdSeries(TCachedAppointment appointment)
        {
            return null;
        }

        /// <summary>
        /// The current appointment's fields are copied and only the RSVP status is changed. The
        /// update then goes through UpdateAppointment, so the same permission check and storage
        /// path apply, and a Respond permission alone is enough.
        /// </summary>
        public UpdateRange SetAppointmentStatus(UniqueModelID uniqueModelID, IAppointment currentAppointment, RsvpType rsvpType)
        {
            var appointmentFields = new CachedAppointmentFields(currentAppointment);
            appointmentFields.RsvpStatus = rsvpType;
            return UpdateAppointment(uniqueModelID, appointmentFields);
        }

        /// <summary>
        /// The error is recorded in the result so the caller sees it, written to the sync log, and
        /// passed to the global handler with the place it was caught. The caller then continues as
        /// if the step had ended.
        /// </summary>
        private void HandleUnexpectedSyncException(SyncResult syncResult, Exception ex, SyncAction action, string actionDetails, [CallerMemberName] string caller = null, [CallerFilePath] string filePath = null, [CallerLineNumber]int lineNumber = 0)
        {
            syncResult.AddError(this, ex, action, actionDetails);
            LogSync("ERROR: " + ex.Message);
            GlobalExceptionHandler.HandleUnexpectedError(ex, caller, filePath, lineNumber);
        }

        /// <summary>
        /// One run checks the account, then does the calendar list, the calendars, the contacts and
        /// the account subscription, depending on the sync reason. Each step adds its own
        /// sub-result. Cancellation is caught rather than thrown: the run ends early and the
        /// returned result is marked Cancelled. Any other error is recorded in the result, and
        /// EndSync runs in every case.
        /// </summary>
        public async Task<AccountSyncResult> Sync(CancellationToken cancellationToken, SyncParam syncParam)
        {
            var accountSyncResult = new AccountSyncResult(this);
            // The token is kept in a field so that every step, including subclass code through
            // CheckCancelled, sees the same cancellation.
            mCancellationToken = cancellationToken;

            LogSync("Start");
            using (var scope = _serviceProvider.CreateScope())
            using (Logger.LogTime(Module.Synchronisation, "Sync " + AccountDescription))
            {
                try
                {
                    // The scope is created before InitSync so that subclasses can resolve their
                    // provider API from it during the run. It is disposed when the run ends.
                    await CreateSyncScope(scope.ServiceProvider);
                    await InitSync(syncParam);

                    CheckCancelled();

                    // The later steps run only if the check left the result code at success. An
                    // authorization error sets a different code and skips them.
                    await CheckAccountStatus(accountSyncResult);
                    if (accountSyncResult.AccountSyncResultCode == AccountSyncResultCode.Succes)
                    {
                        SyncResult syncResult;
                        // The calendar list is refreshed only for a full run. A run for one
                        // calendar, a background interval run or a widget refresh skips it and
                        // works on the calendars already stored.
                        if (syncParam.CalendarToSync == null && syncParam.SyncReason != SyncReason.BackgroundInterval && syncParam.SyncReason != SyncReason.WidgetRefresh)
                        {
                            syncResult = await SyncCalendarList();
                            accountSyncResult.AddSubResult(syncResult);
                        }
                        syncResult = await SyncCalendars(syncParam);
                        accountSyncResult.AddSubResult(syncResult);

                        // A widget refresh only receives calendars. Contacts and the account
                        // subscription are left for other runs.
                        if (syncParam.SyncReason != SyncReason.WidgetRefresh)
                        {
                            syncResult = await SyncReceiveContacts(syncParam.SyncReason);
                            accountSyncResult.AddSubResult(syncResult);

                            syncResult = await SubscribeAccountNotifications();
                            accountSyncResult.AddSubResult(syncResult);
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    // Gestopt door gebruiker
                }
                catch (Exception e)
                {
                    HandleUnexpectedSyncException(accountSyncResult, e, SyncAction.SyncAccount, null);
                }
                finally
                {
                    // EndSync runs in a finally block, so subclasses can release their per-run
                    // state even after an error or cancellation.
                    EndSync();
                }

                try
                {
                    // If cancellation arrived during the run, this throws before the assignment,
                    // so a cancelled run does not replace LastSyncResult.
                    CheckCancelled();
                    mLastSyncResult = accountSyncResult;
                    CheckCancelled();
                }
                catch (OperationCanceledException)
                {
                    // Gestopt door gebruiker
                }
                catch (Exception e)
                {
                    HandleUnexpectedSyncException(accountSyncResult, e, SyncAction.SyncAccount, null);
                }
            }
            // The token is checked again after the scope is gone, so cancellation that was
            // requested at any point in the run sets the Cancelled code, even when it was caught
            // earlier.
            if (mCancellationToken.IsCancellationRequested)
            {
                LogSync("Cancelled");
                accountSyncResult.AccountSyncResultCode = AccountSyncResultCode.Cancelled;
            }
            return accountSyncResult;
        }

        /// <summary>
        /// This throws OperationCanceledException once the current sync's token is cancelled. Every
        /// step lets that exception through to Sync instead of recording it as an error.
        /// </summary>
        protected void CheckCancelled()
        {
            mCancellationToken.ThrowIfCancellationRequested();
        }
        /// <summary>
        /// Credentials are checked against the provider, and a changed e-mail address is taken over
        /// and stored. An authorization failure is recorded with its own result code. Cancellation
        /// is passed on, and any other error is recorded as unexpected.
        /// </summary>
        protected async Task CheckAccountStatus(AccountSyncResult accountSyncResult)
        {
            try
            {
                var accountInfo = await CheckProviderAccountInfo(mAccountSecurityInfo);
                CheckCancelled();
                // Credentials of another provider account are no authorization failure: they land
                // in the general catch below and leave the result code as it is.
                if (accountInfo.ProviderAccountID != ProviderAccountID)
                    throw new AccountSecurityInfoException(Localizer.GetString("AccountSecurityInfoMismatch"));
                // The e-mail address is only written when it differs, because each assignment
                // stores the account row.
                if (ProviderAccountEMail != accountInfo.ProviderAccountEMail)
                    ProviderAccountEMail = accountInfo.ProviderAccountEMail;
            }
            catch (AccountAuthorizationException ex)
            {
                accountSyncResult.AddError(this, ex, SyncAction.CheckAccountStatus);
                accountSyncResult.AccountSyncResultCode = AccountSyncResultCode.AuthorizationError;
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(accountSyncResult, ex, SyncAction.CheckAccountStatus, null);
            }
        }

        /// <summary>
        /// Fills the scope a sync runs in. Subclasses add their own contexts and resolve their
        /// provider API from it.
        /// </summary>
        protected virtual async Task CreateSyncScope(IServiceProvider scope)
        {
            // The base scope only carries the cancellation token, so code resolved from the scope
            // can see the same cancellation as this run.
            scope.SetContext<ICancellationContext>(new CancellationContext(mCancellationToken));
        }

        /// <summary>
        /// Fills the scope in which the given security info is checked, before the account keeps
        /// it.
        /// </summary>
        protected virtual async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
        {
            // During Create and UpdateSecurityInfo this uses whatever token the last sync left, or
            // CancellationToken.None if there has been none.
            scope.SetContext<ICancellationContext>(new CancellationContext(mCancellationToken));
        }

        /// <summary>
        /// Cached time zone data is cleared at the start of every run, so each sync works with
        /// fresh time zone information.
        /// </summary>
        protected virtual async Task InitSync(SyncParam syncParam)
        {
            _xTimeZoneHelper.ClearCachedData();
        }

        protected virtual void EndSync()
        {
        }

        /// <summary>
        /// The stored calendars are read once in a short unit of work and then handled one after
        /// another. Each displayed calendar matching the request is sent, then received, then its
        /// subscription is renewed. Errors inside those steps are recorded per calendar. An
        /// unexpected error outside them stops the loop and is recorded in this result.
        /// </summary>
        protected async Task<SyncResult> SyncCalendars(SyncParam syncParam)
        {
            var syncCalendarsResult = new SyncResult();

            try
            {
                List<TCachedCalendar> cachedCalendars;
                using (UnitOfWork unitOfWork = new UnitOfWork(false, false, "SyncCalendars"))
                {
                    cachedCalendars = mStorageManager.GetCalendars(unitOfWork);
                }

                foreach (var cachedCalendar in cachedCalendars)
                {
                    if (cachedCalendar.Display) // Als een kalender niet getoond wordt dan ook niet synchroniseren
                    {
                        // With no calendar requested every displayed calendar is synced. Otherwise
                        // only the one that Equals the requested calendar is synced.
                        if (syncParam.CalendarToSync == null || cachedCalendar.Equals(syncParam.CalendarToSync))
                        {
                            if (syncParam.SyncReason != SyncReason.WidgetRefresh)
                            {
                                // Pending local changes for the calendar are sent before it is
                                // received, so the receive that follows starts from the provider
                                // state that already includes them. A widget refresh never sends.
                                var syncSendResult = await SyncSendCalendar(cachedCalendar);
                                syncCalendarsResult.AddSubResult(syncSendResult);
                            }

                            var syncReceiveResult = await SyncReceiveCalendar(cachedCalendar, syncParam.SyncReason);
                            CheckCancelled();
                            syncCalendarsResult.AddSubResult(syncReceiveResult);

                            if (syncParam.SyncReason != SyncReason.WidgetRefresh)
                            {
                                var subscribeResult = await SubscribeCalendarNotifications(cachedCalendar);
                                syncCalendarsResult.AddSubResult(subscribeResult);
                            }
                        }
                    }
                }

#pragma warning disable RCS1163 // Unused variable.
                var numberExpanded = cachedCalendars.Count(c => c.Display);
#pragma warning restore RCS1163 // Unused variable.
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(syncCalendarsResult, ex, SyncAction.SyncCalendars, null);
            }
            return syncCalendarsResult;
        }
        /// <summary>
        /// Every appointment with pending work for the calendar is sent on its own. A failure is
        /// recorded with the appointment's subject and the loop goes on to the next one. Only
        /// cancellation leaves the loop. The returned counts tell how many adds, updates and
        /// deletes succeeded.
        /// </summary>
        protected async Task<SyncResult> SyncSendCalendar(TCachedCalendar calendar)
        {
            var result = new SyncResult();

            LogSync("Start Send Calendar", calendar);

            List<TCachedAppointment> appointments;
            using (var unitOfWork = new UnitOfWork(false, false, "SyncSendCalendar"))
            {
                // The list is read once up front. Each send then commits its own transaction, so
                // work already done stays stored if a later appointment fails.
                appointments = mStorageManager.GetAppointmentsToSync(unitOfWork, calendar.CalendarID);
            }
            foreach (var appointment in appointments)
            {
                try
                {
                    // An appointment with no whole-item operation can still have pending
                    // occurrence changes, which are handled below.
                    switch (appointment.SyncOperation)
                    {
                        case SyncOperation.None:
                            break;
                        case SyncOperation.ToBeAdded:
                            await SyncSendAppointmentAdd(appointment);
                            result.Added++;
                            break;
                        case SyncOperation.ToBeUpdated:
                            await SyncSendAppointmentUpdate(appointment);
                            result.Updated++;
                            break;
                        case SyncOperation.ToBeDeleted:
                            await SyncSendAppointmentDelete(calendar, appointment);
                            result.Deleted++;
                            break;
                        default:
                            throw ExceptionCreator.CreateNotImplementedException();
                    }

                    CheckCancelled();

                    if (appointment.ToBeModifiedOrDeletedOccurences != null)
                    {
                        // The pending occurrences are copied first because the loop removes each
                        // one from the original collection after sending it.
                        var toBeModifiedOrDeletedOccurences = appointment.ToBeModifiedOrDeletedOccurences.ToList();
                        foreach (var toBeModfiedOccurence in toBeModifiedOrDeletedOccurences)
                        {
                            switch (toBeModfiedOccurence.SyncOperation)
                            {
                                case SyncOperation.ToBeUpdated:
                                    await SyncSendAppointmentOccurrenceUpdate(appointment, toBeModfiedOccurence);
                                    result.Updated++;
                                    break;
                                case SyncOperation.ToBeDeleted:
                                    await SyncSendAppointmentOccurrenceDelete(calendar, appointment, toBeModfiedOccurence);
                                    result.Deleted++;
                                    break;
                                default:
                                    throw ExceptionCreator.CreateNotImplementedException();
                            }

                            using (var unitOfWork = new UnitOfWork(false, false, "SyncSendCalendar"))
                            using (var trans = unitOfWork.StartTransaction("SyncSendCalendar"))
                            {
                                // De state van deze occurence en de datum van de laatste sync bijwerken
                                // We hadden graag deze occurences vanaf het begin verwijderd, maar dit lust Google niet
                                appointment.ToBeModifiedOrDeletedOccurences.Remove(toBeModfiedOccurence);
                                // The occurrence is removed and the appointment stored right after
                                // each send. A failure on a later occurrence then does not send
                                // the finished ones again on the next sync.
                                mStorageManager.UpdateAppointment(trans, appointment, GetProviderItemID(appointment.ProviderItem), GetProviderItemLastUpdated(appointment.ProviderItem));
                                trans.Commit();
                            }
                        }
                    }
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (AccountRequestException exception)
                {
                    try
                    {
                        // The appointment's XML is attached to the provider error to describe the
                        // item. If serialization fails, that failure is ignored so the original
                        // error is still recorded.
                        exception.AppointmentData = BraneLin.Apps.Common.Serialization.Serializers.SerializeXml(appointment);
                    }
                    catch (Exception)
                    {
                    }
                    HandleUnexpectedSyncException(result, exception, SyncAction.SendCalendar, "Subject: " + appointment?.Subject);
                }
                catch (Exception ex)
                {
                    HandleUnexpectedSyncException(result, ex, SyncAction.SendCalendar, "Subject: " + appointment?.Subject);
                }
            }

            LogSync("End Send Calendar", calendar, result);

            return result;
        }

        /// <summary>
        /// The provider is called first. The local sync markers are cleared and the appointment
        /// stored with the provider's item only after it succeeds. If the provider call throws, the
        /// appointment keeps its pending add and is sent again on the next sync.
        /// </summary>
        private async Task SyncSendAppointmentAdd(TCachedAppointment appointment)
        {
            var newProviderItem = await SyncSendAppointmentAddToProvider(appointment);
            appointment.ProviderItem = newProviderItem;
            appointment.SyncOperation = SyncOperation.None;
            appointment.SyncStatus = AppointmentSyncStatus.None;
            appointment.SyncStatusMessage = null;
            appointment.mAddedOrUpdatedFieldValues = null;

            using (var unitOfWork = new UnitOfWork(false, false, "SyncSendAppointmentAdd"))
            using (var trans = unitOfWork.StartTransaction("SyncSendAppointmentAdd"))
            {
                UpdateAppointmentAndExpanded(trans, appointment);
                trans.Commit();
            }
            CheckCancelled();
        }
        /// <summary>
        /// This works the same way as the add: local markers are cleared only after the provider
        /// has accepted the update and returned its item.
        /// </summary>
        private async Task SyncSendAppointmentUpdate(TCachedAppointment appointment)
        {
            var newProviderItem = await SyncSendAppointmentUpdateToProvider(appointment);
            appointment.ProviderItem = newProviderItem;
            appointment.SyncOperation = SyncOperation.None;
            appointment.SyncStatus = AppointmentSyncStatus.None;
            appointment.SyncStatusMessage = null;
            appointment.mAddedOrUpdatedFieldValues = null;

            using (var unitOfWork = new UnitOfWork(false, false, "SyncSendAppointmentUpdate"))
            using (var trans = unitOfWork.StartTransaction("SyncSendAppointmentUpdate"))
            {
                UpdateAppointmentAndExpanded(trans, appointment);
                trans.Commit();
            }
            CheckCancelled();
        }
        /// <summary>
        /// The row and its expanded rows are deleted only after the provider delete succeeded and
        /// the run was not cancelled in between.
        /// </summary>
        private async Task SyncSendAppointmentDelete(TCachedCalendar calendar, TCachedAppointment appointment)
        {
            await SyncSendAppointmentDeleteFromProvider(appointment);
            CheckCancelled();

            using (var unitOfWork = new UnitOfWork(false, false, "SyncSendAppointmentDelete"))
            using (var trans = unitOfWork.StartTransaction("SyncSendAppointmentDelete"))
            {
                DeleteAppointmentAndExpanded(trans, appointment);
                trans.Commit();
            }
        }
        /// <summary>
        /// These only call the provider. The caller in SyncSendCalendar removes the occurrence from
        /// the pending list and stores the appointment afterwards.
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
        /// The stored calendars are reconciled with the provider's list in one transaction.
        /// Calendars new at the provider are added, stored calendars missing from the list are
        /// deleted, and changed ones get the provider's item, name and time zone. The user's
        /// display and category choices are kept. The counts go into the returned result.
        /// </summary>
        protected async Task<SyncResult> SyncCalendarList()
        {
            SyncResult syncResult = new SyncResult();
            LogSync("Start CalendarList");

            try
            {
                var providerCalendarList = await GetProviderCalendarList();
                CheckCancelled();
                using (var unitOfWork = new UnitOfWork(false, false, "SyncCalendarList"))
                {
                    var cachedCalendars = mStorageManager.GetCalendars(unitOfWork);
                    using (var trans = unitOfWork.StartTransaction("SyncCalendarList"))
                    {
                        // Nieuwe kalenders toevoegen
                        foreach (var providerCalendarInfo in providerCalendarList)
                        {
                            // Calendars are matched on the provider's calendar ID, not on the
                            // name, so a renamed calendar is updated rather than added again.
                            if (!cachedCalendars.Any(c => c.ProviderCalendarID == providerCalendarInfo.CalendarID))
                            {
                                var cachedCalendar = new TCachedCalendar();
                                cachedCalendar.NewFromProvider(providerCalendarInfo.CalendarID, providerCalendarInfo.ProviderItem);
                                cachedCalendar.CategoryID = providerCalendarInfo.DefaultCategoryID;
                                cachedCalendar.Name = providerCalendarInfo.Name;
                                cachedCalendar.TimeZoneId = providerCalendarInfo.TimezoneId;
                                cachedCalendar.Display = providerCalendarInfo.DefaultCategoryID != Categories.BirthdayCategoryID;
                                // Verjaardagslijst standaard niet laten zien
                                if (cachedCalendar.CategoryID == Categories.BirthdayCategoryID) cachedCalendar.CategoryID = Categories.BirthdayCategoryDefaultID; // Als de categorie verjaardagen is toch default geven, omdat deze apart afgehandeld moet worden
                                // A category ID of 0 gives the new calendar the first calendar
                                // category ID not yet used by a stored calendar, or 1 when all are
                                // taken. For example, with IDs 1 to 3 available and 1 and 2 in
                                // use, it gets 3.
                                if (cachedCalendar.CategoryID == 0)
                                {
                                    var usedCategories = mStorageManager.GetUsedCategories(unitOfWork).OrderBy(t => t).ToList();
                                    int? missingId = Model.Settings.Category
                                        .GetAllCalendarCategoryIDs().Where(c => !usedCategories.Contains(c)).Select(c => (int?)c)
                                        .FirstOrDefault();
                                    cachedCalendar.CategoryID = missingId ?? 1;
                                }
                                mStorageManager.AddNewCalendar(trans, cachedCalendar);
                                syncResult.Added++;
                            }
                        }

                        // Kalenders die verdwenen zijn, weg dan
                        foreach (var cachedCalendar in cachedCalendars)
                        {
                            // A stored calendar is deleted when its provider ID is no longer in
                            // the provider's list.
                            var providerCalendarInfo = providerCalendarList.FirstOrDefault(p => p.CalendarID == cachedCalendar.ProviderCalendarID);
                            if (providerCalendarInfo == null)
                            {
                                mStorageManager.DeleteCalendar(trans, cachedCalendar.CalendarID);
                                syncResult.Deleted++;
                            }
                            else if (cachedCalendar.HasChanged(providerCalendarInfo.ProviderItem))
                            {
                                // Only the provider item, name and time zone are updated, so the
                                // user's display and category choices survive provider changes.
                                cachedCalendar.ProviderCalendarItem = providerCalendarInfo.ProviderItem;
                                cachedCalendar.Name = providerCalendarInfo.Name;
                                cachedCalendar.TimeZoneId = providerCalendarInfo.TimezoneId;
                                mStorageManager.UpdateCalendar(trans, cachedCalendar);
                                syncResult.Updated++;
                            }
                        }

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
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.SyncCalendarList, null);
            }
            return syncResult;
        }

        /// <summary>
        /// Null means the user has switched off interval syncing. Zero means direct sync, which
        /// DirectSyncOn checks. Subclasses may override the value.
        /// </summary>
        protected virtual int? BackgroundSyncIntervalInMinutes
        {
            get
            {
                return mApplicationSettings.BackgroundSyncIntervalInMinutes;
            }
        }
        /// <summary>
        /// Only background interval runs are limited. They skip a calendar when interval syncing is
        /// off or the last receive attempt lies within the interval. For example, with 30 minutes
        /// and a last attempt 20 minutes ago the calendar is skipped, and at 40 minutes ago it is
        /// received. A zero interval is measured as one day by WithinMinutes.
        /// </summary>
        protected virtual bool IsSyncReceiveCalendarAllowed(TCachedCalendar calendar, SyncReason syncReason)
        {
            if (syncReason == SyncReason.BackgroundInterval)
            {
                if (BackgroundSyncIntervalInMinutes == null || WithinMinutes(calendar.LastReceiveAttempt, (int)BackgroundSyncIntervalInMinutes))
                {
                    LogSync(string.Format("SYNC SKIPPED {0},{1},{2}", syncReason, calendar.LastReceiveAttempt, BackgroundSyncIntervalInMinutes), calendar);
                    return false;
                }
            }
            return true;
        }
        /// <summary>
        /// The attempt time is stored before the provider is asked, so a receive that fails still
        /// counts as an attempt for the next interval check. Errors are recorded with the calendar
        /// name and the result is returned; only cancellation goes on to the caller.
        /// </summary>
        protected async Task<SyncResult> SyncReceiveCalendar(TCachedCalendar calendar, SyncReason syncReason)
        {
            SyncResult syncResult = new SyncResult();
            LogSync("Start Receive Calendar", calendar);

            try
            {
                if (IsSyncReceiveCalendarAllowed(calendar, syncReason))
                {
                    using (var unitOfWork = new UnitOfWork(false, false, "SyncReceiveCalendar"))
                    using (var trans = unitOfWork.StartTransaction("SyncReceiveCalendar"))
                    {
                        calendar.LastReceiveAttempt = UtcDateTime.Now;
                        mStorageManager.UpdateCalendar(trans, calendar);
                        trans.Commit();
                    }

                    await SyncReceiveCalendarFromProvider(calendar, syncResult);
                }
                // This runs even when the receive was skipped, so cancellation is noticed before
                // the next calendar.
                CheckCancelled();
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception ex)
            {
                HandleUnexpectedSyncException(syncResult, ex, SyncAction.ReceiveCalendar, "Calendar: " + calendar?.Name);
            }
            LogSync("End Receive Calendar", calendar, syncResult);
            return syncResult;
        }

        /// <summary>
        /// An appointment from the provider is matched to a cached one by its provider ID within
        /// the calendar. A match is updated with the new provider item and its expanded rows are
        /// rebuilt; otherwise a new cached appointment is created and stored. Everything is written
        /// through the caller's transaction, and nothing is committed here.
        /// </summary>
        protected void SyncReceiveAppointmentCreateOrUpdate(ITransaction trans, TCachedCalendar cachedCalendar, TProviderAppointmentItem providerItem, SyncResult syncResult)
        {
            var providerId = GetProviderItemID(providerItem);
            var cachedAppointment = mStorageManager.GetAppointmentByProviderID(trans.UnitOfWork, cachedCalendar.CalendarID, providerId);
            if (cachedAppointment != null)
            {
                // The range is added before and after the change, so both the old and the new
                // dates of the appointment are covered.
                syncResult.UpdateRange.AddAppointment(cachedAppointment);
                // The hook sees the stored appointment while it still holds the previous provider
                // item.
                BeforeSyncReceiveAppointmentUpdate(cachedAppointment);
                cachedAppointment.ProviderItem = providerItem;
                UpdateAppointmentAndExpanded(trans, cachedAppointment);
                syncResult.UpdateRange.AddAppointment(cachedAppointment);
                syncResult.Updated++;
            }
            else
            {
                cachedAppointment = new TCachedAppointment();
                cachedAppointment.NewFromProvider(providerItem, AccountID, cachedCalendar);
                AddAppointmentAndExpanded(trans, cachedAppointment);
                syncResult.UpdateRange.AddAppointment(cachedAppointment);
                syncResult.Added++;
            }
        }
        /// <summary>
        /// This is a hook for subclasses. The base version does nothing.
        /// </summary>
        protected virtual void BeforeSyncReceiveAppointmentUpdate(TCachedAppointment existingAppointment)
        {
        }

        /// <summary>
        /// This returns false when no cached appointment has that provider ID in the calendar, so
        /// the caller can tell an unknown ID from a deleted one. It uses the caller's transaction
        /// and commits nothing.
        /// </summary>
        protected bool SyncReceiveAppointmentDelete(ITransaction trans, TCachedCalendar cachedCalendar, string providerID, SyncResult syncResult)
        {
            var cachedAppointment = mStorageManager.GetAppointmentByProviderID(trans.UnitOfWork, cachedCalendar.CalendarID, providerID);
            if (cachedAppointment != null)
            {
                DeleteAppointmentAndExpanded(trans, cachedAppointment);
                syncResult.UpdateRange.AddAppointment(cachedAppointment);
                syncResult.Deleted++;
                return true;
            }
            return false;
        }

        /// <summary>
        /// The rule is the same as IsSyncReceiveCalendarAllowed, but it is measured against the
        /// account-wide LastContactsReceiveAttempt.
        /// </summary>
        protected virtual bool IsSyncReceiveContactsAllowed(SyncReason syncReason)
        {
            if (syncReason == SyncReason.BackgroundInterval)
            {
                if (BackgroundSyncIntervalInMinutes == null || WithinMinutes(LastContactsReceiveAttempt, (int)BackgroundSyncIntervalInMinutes))
                {
                    LogSync(string.Format("SYNC SKIPPED {0},{1},{2}", syncReason, LastContactsReceiveAttempt, BackgroundSyncIntervalInMinutes));
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// The attempt time is committed before the provider is asked, so a failing receive still
        /// counts as an attempt. Errors are recorded and returned; only cancellation reaches the
        /// caller.
        /// </summary>
        protected async Task<SyncResult> SyncReceiveContacts(SyncReason syncReason)
        {
            SyncResult syncResult = new SyncResult();
            LogSync("Start Receive Contacts");

            try
            {
                if (IsSyncReceiveContactsAllowed(syncReason))
                {
                    using (var unitOfWork = new UnitOfWork(false, false, "SyncReceiveContacts"))
                    using (var trans = unitOfWork.StartTransaction("SyncReceiveContacts"))
                    {
                        UpdateLastContactsReceiveAttempt(trans, UtcDateTime.Now);
                        trans.Commit();
                    }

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
        /// A provider contact is matched to a cached one by its provider ID across the account. It
        /// is then updated or created, and its birthday rows are written again. The caller's
        /// transaction is used and nothing is committed here.
        /// </summary>
        protected void SyncReceiveContactCreateOrUpdate(ITransaction trans, TProviderContactItem providerItem, SyncResult syncResult)
        {
            var cachedContact = mStorageManager.GetContactByProviderID(trans.UnitOfWork, GetProviderItemID(providerItem));
            if (cachedContact != null)
            {
                syncResult.UpdateRange.AddContactBirthday(cachedContact);
                cachedContact.ProviderItem = providerItem;
                UpdateContactAndExpanded(trans, cachedContact);
                syncResult.UpdateRange.AddContactBirthday(cachedContact);
                syncResult.Updated++;
            }
            else
            {
                cachedContact = new TCachedContact();
                cachedContact.NewFromProvider(providerItem, AccountID);
                AddContactAndExpanded(trans, cachedContact);
                syncResult.UpdateRange.AddContactBirthday(cachedContact);
                syncResult.Added++;
            }
        }

        /// <summary>
        /// An update deletes the contact's expanded rows and writes them again from the current
        /// data, so a changed birthday does not leave the old date behind.
        /// </summary>
        private void UpdateContactAndExpanded(ITransaction trans, TCachedContact contact)
        {
            mStorageManager.UpdateContact(trans, contact, GetProviderItemID(contact.ProviderItem), GetProviderItemLastUpdated(contact.ProviderItem));
            mStorageManager.DeleteExpandedItems(trans, contact.UniqueModelID.ID);
            UpdateExpandedDataForContact(trans, contact);
        }
        private void AddContactAndExpanded(ITransaction trans, TCachedContact contact)
        {
            mStorageManager.AddContact(trans, contact, GetProviderItemID(contact.ProviderItem), GetProviderItemLastUpdated(contact.ProviderItem));
            UpdateExpandedDataForContact(trans, contact);
        }
        /// <summary>
        /// Birthday rows are written only while the account syncs contact birthdays and the contact
        /// has a birthday in the current expansion range. Otherwise the contact ends up with no
        /// expanded rows.
        /// </summary>
        private void UpdateExpandedDataForContact(ITransaction trans, TCachedContact contact)
        {
            var dbCiExpanded = new List<Birthday>();

            var expansionRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);

            if (SyncContactsBirthdays && contact.IsInDateRange(expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime, AccountType)) // Nu eerst in gehele range vragen voor verjaardag
                dbCiExpanded.AddRange(contact.ExpandBirthdays(expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime, mApplicationSettings.BirthdayReminderInMinutes, AccountType));

            foreach (Birthday ci in dbCiExpanded)
                mStorageManager.AddCIExpanded(trans, ci);
        }

        /// <summary>
        /// This looks the contact up by the item's provider ID and then works the same way as the
        /// overload that takes the ID directly.
        /// </summary>
        protected bool SyncReceiveContactDelete(ITransaction trans, TProviderContactItem providerContactItem, SyncResult syncResult)
        {
            return SyncReceiveContactDelete(trans, GetProviderItemID(providerContactItem), syncResult);
        }
        /// <summary>
        /// The expanded birthday rows are deleted before the contact row. It returns false when no
        /// cached contact has that provider ID, and uses the caller's transaction.
        /// </summary>
        protected bool SyncReceiveContactDelete(ITransaction trans, string providerContactItemId, SyncResult syncResult)
        {
            var cachedContact = mStorageManager.GetContactByProviderID(trans.UnitOfWork, providerContactItemId);
            if (cachedContact != null)
            {
                mStorageManager.DeleteExpandedItems(trans, cachedContact.UniqueModelID.ID);
                mStorageManager.DeleteContact(trans, cachedContact);
                syncResult.UpdateRange.AddContactBirthday(cachedContact);
                syncResult.Deleted++;
                return true;
            }
            return false;
        }
        /// <summary>
        /// This tells whether dt lies within the last number of minutes. A missing time counts as
        /// the minimum value, so it never lies within them. Zero minutes is replaced by one day.
        /// For example, with a 15 minute interval and dt 10 minutes ago, startdt is 15 minutes ago
        /// and the result is true.
        /// </summary>
        protected virtual bool WithinMinutes(UtcDateTime? dt, int minutes)
        {
            var tempdt = dt ?? UtcDateTime.MinValue;
            if (minutes == 0) minutes = ContactSyncIntervalMinutes; // Daily

            var startdt = UtcDateTime.Now.AddMinutes(minutes * -1);

            return (tempdt > startdt);
        }

        //
        // notification specific
        //

        private bool DirectSyncOn()
        {
            // Direct sync counts as on only when the interval is set and exactly zero. Null means
            // interval syncing is off, which is not direct sync.
            if (BackgroundSyncIntervalInMinutes != null)
                if (BackgroundSyncIntervalInMinutes == 0)
                    return true;
            return false;
        }

        /// <summary>
        /// This is the number of days added to the subscription date after each successful attempt.
        /// Subclasses can change it.
        /// </summary>
        protected virtual int SubscriptionRenewalDays { get { return 3; } }

        /// <summary>
        /// The account-wide push subscription is renewed only under direct sync and only when the
        /// stored date is missing or past. Success moves the date forward by
        /// SubscriptionRenewalDays and resets the error count. A subscription error records the
        /// failure and schedules a retry by back-off instead. The new date and count are committed
        /// in every case, except when the run was cancelled.
        /// </summary>
        private async Task<SyncResult> SubscribeAccountNotifications()
        {
            SyncResult syncResult = new SyncResult();

            if (DirectSyncOn()) // Directe notificaties zijn alleen beschikbaar bij directe synchronisatie!
            {
                if ((NextNotificationSubscriptionDateTime == null) || (NextNotificationSubscriptionDateTime < UtcDateTime.Now)) // Kijk of de huidige subscription verlopen is
                {
                    UtcDateTime nextNotificationSubscriptionDateTime = NextNotificationSubscriptionDateTime ?? UtcDateTime.Now; // Als de volgende subscription niet gegeven is hem zo laten op de huidige tijd.. Dus niet verhogen!
                    int notificationSubscriptionErrorCount = NotificationSubscriptionErrorCount;
                    LogSync("Start Subscribe Account Notifications");
                    try
                    {
                        // The success values are set before the provider call. An exception that
                        // IsSubscriptionError does not count keeps them, so that case is stored
                        // like a success. For example, with no stored date and now T, the next
                        // date becomes T plus 3 days. A date already far in the past can still be
                        // past after adding the days, and the next sync subscribes again.
                        nextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime.AddDays(SubscriptionRenewalDays);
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
                        // Errors that are not counted are swallowed without being recorded. Any
                        // other exception raises the count and replaces the date with the back-off
                        // retry time.
                        if (IsSubscriptionError(ex))
                        {
                            HandleUnexpectedSubscribeException(syncResult, ex, null);
                            notificationSubscriptionErrorCount++;
                            nextNotificationSubscriptionDateTime = GetNextRetryTime(notificationSubscriptionErrorCount);
                        }
                    }
                    using (var unitOfWork = new UnitOfWork(false, false, "SubscribeAccountNotifications"))
                    using (var trans = unitOfWork.StartTransaction("SubscribeAccountNotifications"))
                    {
                        UpdateNextNotificationSubscriptionDateTime(trans, nextNotificationSubscriptionDateTime);
                        UpdateNotificationSubscriptionErrorCount(trans, notificationSubscriptionErrorCount);
                        trans.Commit();
                    }
                    LogSync("End Subscribe Account Notifications", null, syncResult);
                }
            }

            return syncResult;
        }

        /// <summary>
        /// The provider reporting that a subscription already exists or is not supported does not
        /// count as a failure. Every other exception does.
        /// </summary>
        private bool IsSubscriptionError(Exception ex)
        {
            if ((ex is AccountSubscriptionAlreadyExistsException) || (ex is AccountSubscriptionNotSupportedException))
                return false;
            return true;
        }

        /// <summary>
        /// The retry delay doubles with each consecutive error, starting at 15 minutes, and is
        /// capped at two days. Error count 1 gives 30 minutes, 2 gives 60, 7 gives 1920, and 8
        /// would give 3840, so it is capped at 2880.
        /// </summary>
        private UtcDateTime GetNextRetryTime(int notificationSubscriptionErrorCount)
        {
            const int retryMaxIntervalMinutes = 2880; // 2 days

            double minutes = 15 * Math.Pow(2, notificationSubscriptionErrorCount); // Dit is de retry interval in minuten 
            int delayInterval = minutes < retryMaxIntervalMinutes ? (int)minutes : retryMaxIntervalMinutes; // Tenzij groter dan het maximum
            return UtcDateTime.Now.AddMinutes(delayInterval);
        }

        /// <summary>
        /// This is a hook for subclasses. The base version subscribes to nothing, so under direct
        /// sync the date still moves forward each time it runs.
        /// </summary>
        protected virtual async Task SubscribeAccountNotificationsProvider()
        {
        }

        /// <summary>
        /// This follows the same rules as SubscribeAccountNotifications, but the date and error
        /// count are kept on the calendar and stored with it. Error details carry the calendar
        /// name.
        /// </summary>
        private async Task<SyncResult> SubscribeCalendarNotifications(TCachedCalendar cachedCalendar)
        {
            SyncResult syncResult = new SyncResult();

            if (DirectSyncOn()) // Directe notificaties zijn alleen beschikbaar bij directe synchronisatie!
            {
                if ((cachedCalendar.NextNotificationSubscriptionDateTime == null) || (cachedCalendar.NextNotificationSubscriptionDateTime < UtcDateTime.Now)) // Kijk of de huidige subscription verlopen is
                {
                    UtcDateTime nextNotificationSubscriptionDateTime = cachedCalendar.NextNotificationSubscriptionDateTime ?? UtcDateTime.Now; // Als de volgende subscription niet gegeven is hem zo laten op de huidige tijd.. Dus niet verhogen!
                    int notificationSubscriptionErrorCount = cachedCalendar.NotificationSubscriptionErrorCount;
                    LogSync("Start Subscribe Calendar Notifications");
                    try
                    {
                        nextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime.AddDays(SubscriptionRenewalDays);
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
                            nextNotificationSubscriptionDateTime = GetNextRetryTime(notificationSubscriptionErrorCount);
                        }
                    }
                    using (var unitOfWork = new UnitOfWork(false, false, "SubscribeCalendarNotifications"))
                    using (var trans = unitOfWork.StartTransaction("SubscribeCalendarNotifications"))
                    {
                        // The calendar object was loaded at the start of SyncCalendars. Storing
                        // the whole calendar here writes its other fields as they were then,
                        // together with the new subscription values.
                        cachedCalendar.NextNotificationSubscriptionDateTime = nextNotificationSubscriptionDateTime;
                        cachedCalendar.NotificationSubscriptionErrorCount = notificationSubscriptionErrorCount;
                        mStorageManager.UpdateCalendar(trans, cachedCalendar);
                        trans.Commit();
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
        /// The provider error is wrapped in SubscribeException for the global handler, so
        /// subscription failures are told apart from other sync errors. The result and log get the
        /// original error.
        /// </summary>
        private void HandleUnexpectedSubscribeException(SyncResult syncResult, Exception ex, string actionDetails)
        {
            syncResult.AddError(this, ex, SyncAction.Subscribe, actionDetails);
            LogSync("SUBSCRIBE ERROR: " + ex.Message);
            GlobalExceptionHandler.HandleUnexpectedError(new SubscribeException(ex));
        }
        /// <summary>
        /// The row is inserted with the provider's ID and last-updated value, then the
        /// appointment's expanded rows are added. A new row needs no delete first.
        /// </summary>
        private void AddAppointmentAndExpanded(ITransaction trans, TCachedAppointment appointment)
        {
            mStorageManager.AddAppointment(trans, appointment, GetProviderItemID(appointment.ProviderItem), GetProviderItemLastUpdated(appointment.ProviderItem));
            UpdateExpandedDataForAppointment(trans, appointment);
        }
        /// <summary>
        /// The row is written, its expanded rows are deleted and then built again, so no occurrence
        /// from the previous dates or pattern remains.
        /// </summary>
        protected void UpdateAppointmentAndExpanded(ITransaction trans, TCachedAppointment appointment)
        {
            mStorageManager.UpdateAppointment(trans, appointment, GetProviderItemID(appointment.ProviderItem), GetProviderItemLastUpdated(appointment.ProviderItem));
            mStorageManager.DeleteExpandedItems(trans, appointment.UniqueModelID.ID);
            UpdateExpandedDataForAppointment(trans, appointment);
        }
        /// <summary>
        /// An appointment produces expanded rows only when it overlaps the current expansion range,
        /// is not waiting for deletion and its calendar is displayed. A series produces one row per
        /// occurrence in the range, and any other appointment produces one row for itself.
        /// </summary>
        private void UpdateExpandedDataForAppointment(ITransaction trans, TCachedAppointment appointment)
        {
            var products = new List<IAppointment>();

            var expansionRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);

            if (appointment.IsInDateRange(expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime)
                && appointment.SyncOperation != SyncOperation.ToBeDeleted && appointment.Calendar.Display)
            {
                if (appointment.RecurrenceType == RecurrenceType.Series)
                    products.AddRange(appointment.ExpandReccurence(expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime));

                else // Normaal item
                    products.Add(appointment);
            }

            foreach (IAppointment ci in products)
                mStorageManager.AddCIExpanded(trans, ci);
        }

        /// <summary>
        /// Expanded rows are removed before the appointment row they belong to.
        /// </summary>
        private void DeleteAppointmentAndExpanded(ITransaction trans, TCachedAppointment oldAppointment)
        {
            mStorageManager.DeleteExpandedItems(trans, oldAppointment.UniqueModelID.ID);
            mStorageManager.DeleteAppointment(trans, oldAppointment);
        }


        /// <summary>
        /// A model ID is first looked up as an appointment, then as a contact birthday. It returns
        /// null when neither gives an item. The read uses a unit of work opened with different
        /// flags from the write paths.
        /// </summary>
        public ICalendarItem GetCalendarItem(UniqueModelID uniqueModelID)
        {
            ICalendarItem calendarItem = null;
            using (var unitOfWork = new UnitOfWork(true, false, "GetCalendarItem"))
            {
                var cachedAppointment = mStorageManager.GetAppointment(unitOfWork, uniqueModelID);
                if (cachedAppointment != null)
                {
                    // Only a series resolves an occurrence ID to the occurrence. A non-series
                    // appointment is returned itself, even for an ID with an instance.
                    if ((cachedAppointment.RecurrenceType == RecurrenceType.Series) && uniqueModelID.IsRecurrenceOccurence)
                    {
                        calendarItem = cachedAppointment.GetOccurrence(uniqueModelID.InstanceID.Value);
                        if (calendarItem == null)
                        {
                            // A missing occurrence is reported with its date and the series'
                            // recurrence data, but not thrown. The code then goes on to the
                            // contact lookup below.
                            Exception ex = new Exception("Item not found in expanding recurrence");
                            ex.Data.Add("startDate", uniqueModelID.InstanceID.Value.ToString("dd-MM-yyyyTHH:mm:sszzz"));
                            ex.Data.Add("endDate", uniqueModelID.InstanceID.Value.AddSeconds(1).ToString("dd-MM-yyyyTHH:mm:sszzz"));
                            ex.Data.Add("recurrenceData", cachedAppointment.GetRecurrenceDebugData());
                            GlobalExceptionHandler.HandleUnexpectedError(ex);
                        }
                    }
                    else
                    {
                        calendarItem = cachedAppointment;
                    }
                }
                if (calendarItem == null)
                {
                    var cachedContact = mStorageManager.GetContact(unitOfWork, uniqueModelID);
                    if (cachedContact != null)
                    {
                        // For a birthday, InstanceID names the day. The contact's birthdays are
                        // expanded from that moment to one day later and the first one is taken,
                        // or null if none falls in that day.
                        var datum = uniqueModelID.InstanceID.Value;
                        calendarItem = cachedContact.ExpandBirthdays(datum.ToUtcDateTime(), datum.AddDays(1).ToUtcDateTime(), mApplicationSettings.BirthdayReminderInMinutes, AccountType).FirstOrDefault();
                    }
                }

                return calendarItem;
            }
        }
        public IAppointment GetAppointmentByModelId(UniqueModelID modelId)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "GetAppointmentByModelId"))
            {
                return mStorageManager.GetAppointment(unitOfWork, modelId);
            }
        }

        /// <summary>
        /// The current security info is read, only its access token is replaced, and it is assigned
        /// back through the property. That way the refreshed token is stored through the storage
        /// manager and the account row.
        /// </summary>
        protected void OnTokenRefresh(BraneLin.Apps.Common.OAuth.OAuth2AccessToken newToken)
        {
            var securityInfo = mAccountSecurityInfo;
            securityInfo.OAuth2AccessToken = newToken;
            mAccountSecurityInfo = securityInfo;
        }
        /// <summary>
        /// A change of display flag also changes the expanded rows in the same transaction. Hiding
        /// removes the calendar's rows and showing builds them again. If the flag is unchanged,
        /// nothing is written.
        /// </summary>
        public void SetCalendarDisplay(Guid calendarID, bool newDisplay)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "SetCalendarDisplay"))
            {
                var cachedCalendar = mStorageManager.GetCalendar(unitOfWork, calendarID);
                if (cachedCalendar.Display != newDisplay) // bijwerken
                {
                    using (var trans = unitOfWork.StartTransaction("SetCalendarDisplay"))
                    {
                        cachedCalendar.Display = newDisplay;
                        mStorageManager.UpdateCalendar(trans, cachedCalendar);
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
        /// A category change stores the calendar and then deletes and rebuilds its expanded rows,
        /// so they are written again from the calendar as it now stands. If the ID is unchanged,
        /// nothing is written.
        /// </summary>
        public void SetCalendarCategoryID(Guid calendarID, int categoryID)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "SetCalendarCategoryID"))
            {
                var cachedCalendar = mStorageManager.GetCalendar(unitOfWork, calendarID);
                if (cachedCalendar.CategoryID != categoryID) // bijwerken
                {
                    using (var trans = unitOfWork.StartTransaction("SetCalendarCategoryID"))
                    {
                        cachedCalendar.CategoryID = categoryID;
                        mStorageManager.UpdateCalendar(trans, cachedCalendar);
                        mStorageManager.DeleteExpandedForCalendar(trans, calendarID);
                        ExpandCalendar(trans, calendarID);
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Every appointment of the account in the expansion range is read and expanded, not only
        /// those of calendarID. AddIfNotExistsCIExpanded keeps rows that already exist from being
        /// added twice, so in effect only the missing rows of this calendar are added.
        /// </summary>
        private void ExpandCalendar(ITransaction trans, Guid calendarID)
        {
            var expansionRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);
            List<TCachedAppointment> allRegAppointments = mStorageManager.GetAppointmentsInRange(trans.UnitOfWork, expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime);

            var products = GetCalendarItems(allRegAppointments, expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime);

            foreach (IAppointment ci in products)
            {
                mStorageManager.AddIfNotExistsCIExpanded(trans, ci);
            }
        }

        /// <summary>
        /// The flag is changed before the rows are rebuilt, because GetCalendarItems for contacts
        /// returns nothing while birthdays are switched off. The flag is stored in its own
        /// transaction through the property setter, before the row changes.
        /// </summary>
        public void SetSyncBirthdays(bool syncBirthdays)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "SetSyncBirthdays"))
            {
                if (SyncContactsBirthdays != syncBirthdays) // bijwerken
                {
                    SyncContactsBirthdays = syncBirthdays;
                    using (var trans = unitOfWork.StartTransaction("SetSyncBirthdays"))
                    {
                        if (!syncBirthdays)
                            mStorageManager.DeleteExpandedForContacts(trans, AccountID);
                        else
                            ExpandContacts(trans);
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// The widget flag does not touch the expanded rows, so only the calendar row is stored.
        /// </summary>
        public void SetCalendarHideOnWidget(Guid calendarID, bool hideOnWidget)
        {
            using (var unitOfWork = new UnitOfWork(false, false, "SetCalendarHideOnWidget"))
            {
                var cachedCalendar = mStorageManager.GetCalendar(unitOfWork, calendarID);
                if (cachedCalendar.HideOnWidget != hideOnWidget) // bijwerken
                {
                    using (var trans = unitOfWork.StartTransaction("SetCalendarHideOnWidget"))
                    {
                        cachedCalendar.HideOnWidget = hideOnWidget;
                        mStorageManager.UpdateCalendar(trans, cachedCalendar);
                        trans.Commit();
                    }
                }
            }
        }

        /// <summary>
        /// Birthdays of every contact of the account are expanded over the current range and only
        /// rows not yet present are added. The rows are added only while SyncContactsBirthdays is
        /// true.
        /// </summary>
        private void ExpandContacts(ITransaction trans)
        {
            var expansionRange = mStorageManager.GetExpandedCurrentRange(trans.UnitOfWork);

            List<TCachedContact> allRegContacts = mStorageManager.GetContacts(trans.UnitOfWork);

            var products = GetCalendarItems(allRegContacts, expansionRange.UtcExpandedStartDateTime, expansionRange.UtcExpandedEndDateTime);

            foreach (var ci in products)
                mStorageManager.AddIfNotExistsCIExpanded(trans, ci);

        }

        /// <summary>
        /// The expanded rows grow from the old range end to the new one. Appointments in that span
        /// and every contact's birthdays are expanded and added in one transaction. Items that
        /// reach across the old end may already be stored, which AddIfNotExistsCIExpanded allows
        /// for.
        /// </summary>
        public void UpdateExpandedData(UtcDateTime oldRangeEnd, UtcDateTime newRangeEnd)
        {
            UtcDateTime dayStartDate = oldRangeEnd;
            UtcDateTime dayEndDate = newRangeEnd;

            using (var unitOfWork = new UnitOfWork(false, false, "UpdateExpandedData"))
            {

                //Appointments uitklappen en terugzetten
                List<TCachedAppointment> appointments = mStorageManager.GetAppointmentsInRange(unitOfWork, dayStartDate, dayEndDate);
                // Contacts are not filtered by the new span here; GetCalendarItems keeps only
                // those with a birthday between the two dates.
                List<TCachedContact> contacts = mStorageManager.GetContacts(unitOfWork);

                List<IAppointment> cis = GetCalendarItems(appointments, dayStartDate, dayEndDate);
                List<Birthday> cibds = GetCalendarItems(contacts, dayStartDate, dayEndDate);

                using (var trans = unitOfWork.StartTransaction("UpdateExpandedData"))
                {

                    foreach (IAppointment appointment in cis)
                    {
                        mStorageManager.AddIfNotExistsCIExpanded(trans, appointment);
                    }

                    foreach (Birthday ciContact in cibds)
                    {
                        mStorageManager.AddIfNotExistsCIExpanded(trans, ciContact);
                    }

                    trans.Commit();
                }

            }
        }

        /// <summary>
        /// The filter matches UpdateExpandedDataForAppointment: the appointment is in range, not
        /// waiting for deletion, and its calendar is displayed. A null list gives an empty result.
        /// </summary>
        protected List<IAppointment> GetCalendarItems(List<TCachedAppointment> appointments, UtcDateTime dayStartDate, UtcDateTime dayEndDate)
        {
            var products = new List<IAppointment>();
            if (appointments != null)
            {
                foreach (var appointment in appointments.Where(a => a.IsInDateRange(dayStartDate, dayEndDate) && a.SyncOperation != SyncOperation.ToBeDeleted && a.Calendar.Display).ToList())
                {
                    if (appointment.RecurrenceType == RecurrenceType.Series)
                        products.AddRange(appointment.ExpandReccurence(dayStartDate, dayEndDate));
                    else
                        products.Add(appointment);
                }
            }
            return products;
        }

        /// <summary>
        /// This returns nothing for a null list or while the account does not sync contact
        /// birthdays. Otherwise it returns every birthday of the contacts in range, each with the
        /// reminder minutes from the application settings.
        /// </summary>
        protected List<Birthday> GetCalendarItems(List<TCachedContact> contacts, UtcDateTime dayStartDate, UtcDateTime dayEndDate)
        {
            var products = new List<Birthday>();
            if (contacts != null && SyncContactsBirthdays)
            {
                contacts = contacts.Where(c => c.IsInDateRange(dayStartDate, dayEndDate, AccountType)).ToList();
                foreach (var contact in contacts)
                {
                    products.AddRange(contact.ExpandBirthdays(dayStartDate, dayEndDate, mApplicationSettings.BirthdayReminderInMinutes, AccountType));
                }
            }
            return products;
        }

        /// <summary>
        /// The search goes through the mediator with this account's ID and the limit. Subclasses
        /// may override it to search at the provider.
        /// </summary>
        public virtual async Task<List<MeetingPerson>> SearchMeetingContacts(string searchText, int maxResults)
        {
            return _mediator.Send<ContactItemsSearchQuery, List<MeetingPerson>>(new ContactItemsSearchQuery(AccountID, searchText, maxResults));
        }

        /// <summary>
        /// This builds lines such as "SYNC {type} - Work - End Send Calendar (2,1,0)". The calendar
        /// name and the added, updated and deleted counts appear only when a calendar or result is
        /// given.
        /// </summary>
        protected void LogSync(string msg, TCachedCalendar calendar = null, SyncResult syncResult = null)
        {
            string logMsg = "SYNC " + AccountType.ToString() + " - ";
            if (calendar != null) logMsg += calendar.Name + " - ";
            logMsg += msg;
            if (syncResult != null) logMsg += string.Format(" ({0},{1},{2})", syncResult.Added, syncResult.Updated, syncResult.Deleted);
            Logger.LogDebug(Module.Synchronisation, logMsg);
        }

        /// <summary>
        /// Stored sync state for contacts and every calendar is cleared in one transaction, so the
        /// next receives run without saved state. Cached appointments and contacts themselves are
        /// kept.
        /// </summary>
        public void ResetHistory()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "ResetHistory"))
            {
                var calendars = mStorageManager.GetCalendars(unitOfWork);
                using (var trans = unitOfWork.StartTransaction("ResetHistory"))
                {
                    UpdateLastContactsSyncState(trans, null);
                    UpdateLastContactsUpdateTime(trans, null);
                    foreach (var calendar in calendars)
                    {
                        calendar.SyncState = null;
                        mStorageManager.UpdateCalendar(trans, calendar);
                    }
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// All cached contacts of this account are removed in one committed transaction through the
        /// storage manager.
        /// </summary>
        public void DeleteContactsForAccount()
        {
            using (var unitOfWork = new UnitOfWork(false, false, "DeleteContactsForAccount"))
            using (var trans = unitOfWork.StartTransaction("DeleteContactsForAccount"))
            {
                mStorageManager.DeleteContactsForAccount(trans, AccountID);
                trans.Commit();
            }
        }
    }
}
