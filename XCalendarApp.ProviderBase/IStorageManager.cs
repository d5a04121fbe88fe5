/*
 * Declares the storage operations over one account's cached calendars, appointments, contacts and
 * expanded items. Writes take an ITransaction and reads take an IUnitOfWork, so a caller must hold
 * the matching scope for each call. Init receives the account ID, while GetAccount, Preload and
 * GetCalendars take none, so the account being worked on is instance state. Account security info
 * is read and written through AccountData rather than through a transaction.
 */
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.ProviderBase.Data;
using XCalendarApp.Queries;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.ProviderBase;

/// <summary>
/// The six type parameters pair each cached type with its provider item type. The cached calendar,
/// appointment and contact types must derive from the matching Cached base and have a public
/// parameterless constructor, while the three provider item types are unconstrained. Add and Update
/// for appointments and contacts also take the provider's item ID and last-updated value as
/// strings. Expanded items have plain and if-not-exists add overloads for both Birthday and
/// IAppointment, and are deleted per calendar, per account's contacts or per calendar item.
/// </summary>
public interface IStorageManager<TCachedCalendar, TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem, TCachedContact, TProviderContactItem>
	where
	TCachedCalendar : CachedCalendar<TProviderCalendarItem, TCachedAppointment, TProviderAppointmentItem>, new()
	where
	TCachedAppointment : CachedAppointment<TProviderAppointmentItem>, new()
	where
	TCachedContact : CachedContact<TProviderContactItem>, new()
{
	void Init(Guid accountId);

	void AddAccount(ITransaction transaction, AccountData accountData);

	void AddAppointment(ITransaction transaction, TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated);

	void AddCIExpanded(ITransaction transaction, Birthday birthday);

	void AddCIExpanded(ITransaction transaction, IAppointment appointment);

	void AddContact(ITransaction transaction, TCachedContact contact, string providerItemID, string providerItemLastUpdated);

	void AddIfNotExistsCIExpanded(ITransaction transaction, Birthday birthday);

	void AddIfNotExistsCIExpanded(ITransaction transaction, IAppointment appointment);

	void AddNewCalendar(ITransaction transaction, TCachedCalendar calendar);

	void DeleteAccount(ITransaction transaction, Guid accountID);

	void DeleteAppointment(ITransaction transaction, TCachedAppointment oldAppointment);

	void DeleteCalendar(ITransaction transaction, Guid calendarID);

	void DeleteContact(ITransaction transaction, TCachedContact oldContact);

	void DeleteContactsForAccount(ITransaction transaction, Guid accountID);

	void DeleteExpandedForCalendar(ITransaction transaction, Guid calendarID);

	void DeleteExpandedForContacts(ITransaction transaction, Guid accountID);

	void DeleteExpandedItems(ITransaction transaction, Guid calendarItemID);

	AccountData GetAccount();

	AccountSecurityInfo GetAccountSecurityInfo(AccountData accountData);

	List<TCachedAppointment> GetAllAppointments(IUnitOfWork unitOfWork, Guid calendarID);

	TCachedAppointment GetAppointment(IUnitOfWork unitOfWOrk, UniqueModelID uniqueModelID);

	TCachedAppointment GetAppointmentByProviderID(IUnitOfWork unitOfWork, Guid calendarID, string providerID);

	List<TCachedAppointment> GetAppointmentsInRange(IUnitOfWork unitOfWork, Guid calendarID, UtcDateTime startRange, UtcDateTime endRange);

	List<TCachedAppointment> GetAppointmentsInRange(IUnitOfWork unitOfWork, UtcDateTime startRange, UtcDateTime endRange);

	List<TCachedAppointment> GetAppointmentsNonHistoric(IUnitOfWork unitOfWork, Guid calendarID, UtcDateTime historyUpdateDateTime);

	List<TCachedAppointment> GetAppointmentsToSync(IUnitOfWork unitOfWork, Guid calendarID);

	TCachedCalendar GetCalendar(IUnitOfWork unitOfWork, Guid calendarID);

	List<TCachedCalendar> GetCalendars(IUnitOfWork unitOfWork);

	TCachedContact GetContact(IUnitOfWork unitOfWork, UniqueModelID uniqueModelID);

	TCachedContact GetContactByProviderID(IUnitOfWork unitOfWork, string providerID);

	List<TCachedContact> GetContacts(IUnitOfWork unitOfWork);

	List<int> GetUsedCategories(IUnitOfWork unitOfWork);

	IExpansionRange GetExpandedCurrentRange(IUnitOfWork unitOfWork);

	void Preload();

	void SetAccountSecurityInfo(AccountData accountData, AccountSecurityInfo newAccountSecurityInfo);

	void UpdateAccount(ITransaction transaction, AccountData accountData);

	void UpdateAppointment(ITransaction transaction, TCachedAppointment appointment, string providerItemID, string providerItemLastUpdated);

	void UpdateCalendar(ITransaction transaction, TCachedCalendar calendar);

	void UpdateContact(ITransaction transaction, TCachedContact contact, string providerItemID, string providerItemLastUpdated);
}
