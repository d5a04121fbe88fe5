/*
 * Keeps a Google account's calendars, events and contacts in step with the local cache through a
 * GoogleApi client, and sends local appointment changes back to Google. Creating a sync or
 * security scope installs the OAuth settings and token storage, then resolves the GoogleApi held
 * in _googleApi; every later provider call goes through that field, so a scope has to be created
 * first. Receiving events pages through changes using a sync token kept per calendar, commits each
 * page on its own, and stores the new token only after the last page. Contacts are gathered from
 * all pages and then applied either as a full list or as a diff. Push notifications register a
 * subscription with a notification server and then open Google watch channels that end at the end
 * of a month.
 */
using System.Globalization;
using System.Net;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common;
using XCalendarApp.Common.CalendarPushNotifications;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.GoogleProvider.ProviderTypes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;
using Calendar = XCalendarApp.GoogleProvider.ProviderTypes.Calendar;

namespace XCalendarApp.GoogleProvider;

/// <summary>
/// Ties the generic account base to Google types: calendars, events and people as provider items,
/// with cached wrappers and Google-specific database data.
/// </summary>
public class GoogleAccount : AccountProviderBase<
	CachedGoogleCalendar, Calendar,
	CachedGoogleAppointment, Event,
	CachedGoogleContacts, CachedGoogleContact, Person,
	GoogleAppointmentDbData, AccountOptionsBase>
{
	#region Fields
	/// <summary>
	/// Replaced each time a sync or security scope is created, so calls use the client from
	/// whichever scope was set up last.
	/// </summary>
	private GoogleApi _googleApi;
	/// <summary>
	/// Used only to format timeMin in the data attached to the loop-limit exception.
	/// </summary>
	private const string FormatDebugDateTime = "dd-MM-yyyyTHH:mm:ss";
	#endregion

	#region Constructors
	public GoogleAccount(
		IServiceProvider serviceProvider,
		IStorageManager<CachedGoogleCalendar, Calendar, CachedGoogleAppointment, Event, CachedGoogleContact, Person> storageManager,
		IExpandedDataManager expandedDataManager,
		IMediator mediator,
		IXTimeZoneHelper xTimeZoneHelper,
		Categories categories,
		ApplicationSettings applicationSettings) :
		base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
	{
	}
	#endregion

	#region Overrides
	public override PrideTia.Apps.Model.Domain.Accounts.AccountType AccountType => PrideTia.Apps.Model.Domain.Accounts.AccountType.Google;

	/// <summary>
	/// Sets up a scope for normal sync, in which refreshed access tokens are passed back to the
	/// account through OnTokenRefresh.
	/// </summary>
	protected override async Task CreateSyncScope(IServiceProvider scope)
	{
		await base.CreateSyncScope(scope);
		// The OAuth settings and token storage are placed in the scope before GoogleApi is
		// resolved from it, so they are already there when the client is built.
		scope.SetContext<IOAuth2Settings>(new OAuth2GoogleSettings());
		scope.SetContext<IOAuthTokenStorage>(new OAuthAccountTokenContext(this, (accessToken) =>
			{
				OnTokenRefresh(accessToken);
				return Task.CompletedTask;
			}));
		_googleApi = scope.GetRequiredService<GoogleApi>();
	}

	/// <summary>
	/// Sets up a scope for checking credentials, using the token carried in accountSecurityInfo
	/// instead of the account's stored token.
	/// </summary>
	protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
	{
		await base.CreateSecurityScope(scope, accountSecurityInfo);
		scope.SetContext<IOAuth2Settings>(new OAuth2GoogleSettings());
		scope.SetContext<IOAuthTokenStorage>(new OAuthFixedTokenContext(accountSecurityInfo));
		_googleApi = scope.GetRequiredService<GoogleApi>();
	}

	/// <summary>
	/// Relies on _googleApi already having been set by CreateSecurityScope or CreateSyncScope.
	/// </summary>
	protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
	{
		if (accountSecurityInfo == null || accountSecurityInfo.OAuth2AccessToken == null)
			throw new AccountAuthorizationException(PrideTia.Apps.Model.Exceptions.AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));

		// Google reports granted scopes as one space-separated string; both the calendar and the
		// contacts scope must be present, otherwise the check fails with ScopeMissing before any
		// API call is made.
		string[] scopes = accountSecurityInfo.OAuth2AccessToken.scope.Split(' ');
		if (!scopes.Contains("https://www.googleapis.com/auth/calendar") || !scopes.Contains("https://www.googleapis.com/auth/contacts"))
			throw new AccountAuthorizationException(PrideTia.Apps.Model.Exceptions.AccountAuthorizationErrorCode.ScopeMissing, Localizer.GetString("AuthorizationScopeMissing"));

		User apiUser = await _googleApi.GetCurrentUser();
		return new ProviderAccountInfo()
		{
			ProviderAccountEMail = apiUser.email,
			ProviderAccountID = apiUser.id,
			DefaultAccountDescription = "Google Calendar"
		};
	}

	/// <summary>
	/// Turns Google's calendar list into provider calendar infos, leaving out calendars flagged as
	/// deleted.
	/// </summary>
	protected override async Task<ProviderCalendarList<Calendar>> GetProviderCalendarList()
	{
		List<Calendar> googleCalendars = await _googleApi.GetCalendars();
		CheckCancelled();
		ProviderCalendarList<Calendar> providerCalendarList = new();
		foreach (Calendar calendar in googleCalendars)
		{
			if (calendar.deleted == false)
			{
				var providerCalendarInfo = new ProviderCalendarInfo<Calendar>()
				{
					CalendarID = calendar.id,
					Name = calendar.summary,
					TimezoneId = calendar.timeZone,
					ProviderItem = calendar
				};
				// The category is first taken from the calendar name. A calendar that maps to the
				// birthday category keeps it, and any other calendar may have it replaced by its
				// Google colour.
				providerCalendarInfo.DefaultCategoryID = GetCalendarCategoryIDFromName(providerCalendarInfo.Name);
				if (providerCalendarInfo.DefaultCategoryID != Categories.BirthdayCategoryDefaultID && !string.IsNullOrEmpty(calendar.colorId))
				{
					//Parse calendar color 
					//https://developers.google.com/workspace/calendar/api/v3/reference/calendars/get

					if (int.TryParse(calendar.colorId, CultureInfo.InvariantCulture, out int categoryID))
					{
						// A colorId such as "7" parses to 7 and becomes the default category; "30"
						// or a non-numeric value leaves the name-based category as it was.
						if (categoryID >= 1 && categoryID <= 24)
						{
							providerCalendarInfo.DefaultCategoryID = categoryID;
						}
					}
				}
				providerCalendarList.Add(providerCalendarInfo);
			}
		}
		return providerCalendarList;
	}

	/// <summary>
	/// Pulls changed events for one calendar. With no saved sync token, a full read limited by
	/// timeMin is done. With a token, only the changes since that token are fetched.
	/// </summary>
	protected override async Task SyncReceiveCalendarFromProvider(CachedGoogleCalendar cachedGoogleCalendar, SyncResult syncResult)
	{
		int maxChangesReturned = 250;
		int totalChangeCount = 0;
		int loopCount = 0;
		// At 250 events per page, up to 40 pages (10,000 changes) are allowed. Because the counter
		// is raised before each fetch, the 41st iteration throws before making a request.
		int limitLoopCount = 40;
		string nextPageToken = null;
		string syncToken = cachedGoogleCalendar.SyncState;

		DateTime? timeMin = null;
		if (string.IsNullOrEmpty(syncToken))
		{
			// With MaxHistoryDataInMonths of 12, timeMin is midnight UTC of today's date twelve
			// months back. It is only set for a full sync, because a call that uses a sync token
			// is not given a time bound.
			timeMin = DateTime.UtcNow.Date.AddMonths(_applicationSettings.MaxHistoryDataInMonths * -1);
		}

		List<string> debugLoopData = new List<string>();

		do
		{
			bool retryGoogle410Problem = false;
			int thisCallChangeCount = 0;


			//The next call  nextSyncToken can be obtained from a response with no page token.
			EventsResponse eventListPart = null;
			if (++loopCount > limitLoopCount)
			{
				// Collects the calendar id, summary, timeMin and the per-page debug lines into the
				// exception data, so the report shows how the pages went.
				var exception = new Exception($"GMail max loop count reached={loopCount}, totalChangeCount={totalChangeCount}");
				try
				{
					exception.Data.Add("CalendarID", cachedGoogleCalendar.ProviderCalendarItem.id);
					exception.Data.Add("CalendarSummary", cachedGoogleCalendar.ProviderCalendarItem.summary);
					if (timeMin.HasValue)
					{
						exception.Data.Add("timeMin", timeMin.Value.ToString(FormatDebugDateTime, CultureInfo.InvariantCulture));
					}
					for (int debugLoopIndex = 0; debugLoopIndex < debugLoopData.Count; debugLoopIndex++)
					{
						exception.Data.Add($"Index{debugLoopIndex.ToString(CultureInfo.InvariantCulture)}", debugLoopData[debugLoopIndex]);
					}
				}
				catch
				{
					//Nothing
				}
				throw exception;
			}
			try
			{
				eventListPart = await _googleApi.GetEvents(cachedGoogleCalendar.ProviderCalendarID, maxChangesReturned, timeMin, syncToken, nextPageToken);
				CheckCancelled();
			}
			catch (AccountRequestException accountRequestException)
			{
				// A 410 while a sync token is in use means the token is no longer accepted. The
				// token is dropped and the same page request is repeated as a bounded full read.
				// Any other failure, or a 410 during a full read, is rethrown.
				if (accountRequestException.HasHttpStatusCode(HttpStatusCode.Gone) && syncToken != null)
				{
					//This error occurs if:
					//See https://developers.google.com/calendar/api/guides/sync#full_sync_required_by_server
					//Google may force full sync at :
					//*Any time, although this should occur very rarely.
					//*After 30 days.

					BraneLin.Apps.Common.Logging.Logger.LogError("Google Calendar API 410 Gone problem");
					retryGoogle410Problem = true;
					syncToken = null;
					SaveCachedGoogleCalendar(cachedGoogleCalendar);
					timeMin = DateTime.UtcNow.Date.AddMonths(_applicationSettings.MaxHistoryDataInMonths * -1);
					eventListPart = await _googleApi.GetEvents(cachedGoogleCalendar.ProviderCalendarID, maxChangesReturned, timeMin, syncToken, nextPageToken);
				}
				else
				{
					throw;
				}
			}
			// A page without items still moves the page and sync tokens forward below.
			if (eventListPart.items != null)
			{
				thisCallChangeCount = eventListPart.items.Count;
				totalChangeCount += thisCallChangeCount;
				LogSync($"Response change count: {thisCallChangeCount}", cachedGoogleCalendar, null);

				using IUnitOfWork unitOfWork = GetUnitOfWork();
				using ITransaction transaction = unitOfWork.StartTransaction();
				// Each page is applied in its own transaction together with the calendar record,
				// so pages already committed stay stored if a later page fails.
				foreach (var itemEvent in eventListPart.items)
				{
					// Events that IsDefaultEvent rejects are skipped altogether.
					if (itemEvent.IsDefaultEvent())
					{
						var recurringEventId = itemEvent.recurringEventId;
						if (string.IsNullOrEmpty(recurringEventId))
						{
							if (!itemEvent.isDeleted)
							{
								SyncReceiveAppointmentCreateOrUpdate(transaction, cachedGoogleCalendar, itemEvent, syncResult);
							}
							else
							{
								SyncReceiveAppointmentDelete(transaction, cachedGoogleCalendar, GetProviderItemID(itemEvent), syncResult);
							}
						}
						else
						{
							// An event with recurringEventId is a single instance of a series. If
							// the series is cached, the instance is merged into the parent's
							// modified or deleted occurrences and the whole parent is saved again.
							var cachedParentAppointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedGoogleCalendar.CalendarID, recurringEventId);
							if (cachedParentAppointment != null)
							{
								cachedParentAppointment.UpdateModifiedOrDeletedOccurrences(itemEvent);
								UpdateAppointmentAndExpanded(transaction, cachedParentAppointment);
								syncResult.UpdateRange.AddAppointment(cachedParentAppointment);
								syncResult.Added++;
							}
							else
							{
								//If the appointment has been added and an exception has been made and deleted in one sync we don't want it.
								if (!itemEvent.isDeleted)
								{
									SyncReceiveAppointmentCreateOrUpdate(transaction, cachedGoogleCalendar, itemEvent, syncResult);
								}
								else
								{
									SyncReceiveAppointmentDelete(transaction, cachedGoogleCalendar, GetProviderItemID(itemEvent), syncResult);
								}
							}
						}
					}
				}
				mStorageManager.UpdateCalendar(transaction, cachedGoogleCalendar);
				transaction.Commit();
			}

			// The loop ends on the first page that has no nextPageToken.
			nextPageToken = eventListPart.nextPageToken;
			if (nextPageToken != null)
			{
				//Google cooldown
				await Task.Delay(100);
			}

			// Google returns nextSyncToken only on the last page, so on earlier pages the token
			// stays as it was.
			if (eventListPart.nextSyncToken != null)
			{
				syncToken = eventListPart.nextSyncToken;
			}

			string debugInfo = $"retryGoogle410Problem={retryGoogle410Problem}, ";
			if (nextPageToken != null)
			{
				debugInfo += $"NextPageToken={nextPageToken}, ";
			}
			debugLoopData.Add(debugInfo);

			eventListPart = null;
		} while (nextPageToken != null);
		//When you receive a response containing events and a nextSyncToken but no nextPageToken, the current state of the iteration has been synchronized and you should store the nextSyncToken value for future sync operations and exit the loop.

		cachedGoogleCalendar.SyncState = syncToken;
		// The sync token is saved only after every page has been processed. If a run is
		// interrupted, the next run starts again from the previous token, or with a full read.
		SaveCachedGoogleCalendar(cachedGoogleCalendar);
	}

	private void SaveCachedGoogleCalendar(CachedGoogleCalendar cachedGoogleCalendar)
	{
		using IUnitOfWork unitOfWork = GetUnitOfWork();
		using ITransaction transaction = unitOfWork.StartTransaction();
		mStorageManager.UpdateCalendar(transaction, cachedGoogleCalendar);
		transaction.Commit();
	}

	/// <summary>
	/// Fetches people pages of up to 950 and keeps all of them in memory before changing anything
	/// locally, because a full sync needs the complete list to work out deletions.
	/// </summary>
	protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
	{
		int pageSize = 950;
		List<Person> persons = [];
		string syncToken = LastContactsSyncState;
		bool fullSync = string.IsNullOrEmpty(syncToken);
		string pageToken = "";
		int loopCount = 0;
		do
		{
			ConnectionsResponse connectionResponse;
			try
			{
				connectionResponse = await _googleApi.GetContacts(pageSize, syncToken, pageToken);
				CheckCancelled();
			}
			catch (XCalendarApp.ProviderBase.Exceptions.AccountRequestException accountRequestException)
			{
				// A 400, 404 or 410 while using a saved sync token restarts the read as a full
				// sync and throws away the persons already collected. The same errors without a
				// token are rethrown.
				if (accountRequestException.HasHttpStatusCode(HttpStatusCode.BadRequest) ||
					accountRequestException.HasHttpStatusCode(HttpStatusCode.Gone) ||
					accountRequestException.HasHttpStatusCode(HttpStatusCode.NotFound) )
				{
					if (!string.IsNullOrEmpty(syncToken))
					{
						//Cursor expired.
						syncToken = null;
						fullSync = true;
						persons = [];
						connectionResponse = await _googleApi.GetContacts(pageSize, syncToken, pageToken);
					}
					else
					{
						throw;
					}
				}
				else
				{
					throw;
				}
			}

			// Only connections whose metadata objectType is "PERSON" are kept. Null entries and
			// null metadata are skipped instead of causing an exception.
			persons.AddRange(connectionResponse.connections.Where(p => p?.metadata?.objectType == "PERSON").ToList());
			pageToken = connectionResponse.nextPageToken;
			if (string.IsNullOrEmpty(pageToken))
			{
				syncToken = connectionResponse.nextSyncToken;
			}
			loopCount++;
			// The check runs after a page has been added, so 25 pages (23,750 people) pass, and
			// the 26th page causes the exception.
			if (loopCount > 25)
			{
				//Unexpected..
				throw new Exception($"Google contacts loop detection error {loopCount}");
			}
		}
		while (!string.IsNullOrEmpty(pageToken));

		if (fullSync)
		{
			UpdateContactsFullSyncList(syncResult, persons);
		}
		else
		{
			UpdateContactsDiffSyncList(syncResult, persons);
		}

		using IUnitOfWork unitOfWork = GetUnitOfWork();
		using ITransaction transaction = unitOfWork.StartTransaction();
		// The new contacts sync token is stored only after the contacts have been applied.
		UpdateLastContactsSyncState(transaction, syncToken);
		transaction.Commit();
	}

	/// <summary>
	/// Treats the fetched list as the complete set: qualifying people are created or updated, then
	/// every cached contact not in that set is deleted.
	/// </summary>
	private void UpdateContactsFullSyncList(SyncResult syncResult, List<Person> persons)
	{
		// Only people with a birthday or an email address are kept. A cached contact that has lost
		// both is therefore deleted in the second pass.
		persons = persons.Where(p => p.HasBirthDay() || p.HasEMail()).ToList();

		//In this scenario delete non existing contacts:
		using IUnitOfWork unitOfWork = GetUnitOfWork();

		using (ITransaction transaction = unitOfWork.StartTransaction())
		{
			foreach (Person person in persons)
			{
				SyncReceiveContactCreateOrUpdate(transaction, person, syncResult);
			}
			transaction.Commit();
		}

		// Read after the first commit, so contacts just added are included and then matched by
		// provider ID.
		var existingContacts = mStorageManager.GetContacts(unitOfWork);

		using (ITransaction transaction = unitOfWork.StartTransaction())
		{
			foreach (var cachedContact in existingContacts)
			{
				var existingProviderItem = cachedContact.ProviderItem;
				if (existingProviderItem != null && !persons.Where(c => GetProviderItemID(c) == GetProviderItemID(existingProviderItem)).Any())
				{
					SyncReceiveContactDelete(transaction, existingProviderItem, syncResult);
				}
			}
			transaction.Commit();
		}
	}

	/// <summary>
	/// Applies a change list: a person flagged as deleted, or one that no longer has a birthday or
	/// an email address, is removed from the cache, and every other person is created or updated.
	/// </summary>
	private void UpdateContactsDiffSyncList(SyncResult syncResult, List<Person> persons)
	{
		using IUnitOfWork unitOfWork = GetUnitOfWork();
		using ITransaction transaction = unitOfWork.StartTransaction();

		foreach (Person person in persons)
		{
			if (person.metadata.deleted == false)
			{
				if (person.HasBirthDay() || person.HasEMail())
				{
					SyncReceiveContactCreateOrUpdate(transaction, person, syncResult);
				}
				else
				{
					SyncReceiveContactDelete(transaction, person, syncResult);
				}
			}
			else
			{
				SyncReceiveContactDelete(transaction, person, syncResult);
			}

		}
		transaction.Commit();
	}

	protected override async Task<Event> SyncSendAppointmentAddToProvider(CachedGoogleAppointment appointment)
	{
		CachedGoogleCalendar cachedGoogleCalendar = appointment.Calendar as CachedGoogleCalendar;
		// Builds a new Google event from the cached appointment and returns the event Google
		// creates, as the response gives it.
		Event appointmentItem = appointment.CreateNewProviderItem();
		return await _googleApi.AddEvent(cachedGoogleCalendar.ProviderCalendarItem.id, appointmentItem);
	}

	protected override async Task<Event> SyncSendAppointmentUpdateToProvider(CachedGoogleAppointment appointment)
	{
		string calendarId = (appointment.Calendar as CachedGoogleCalendar).ProviderCalendarItem.id;
		// Sends a patch built from the appointment, so only the fields placed in PatchEvent are
		// changed at Google.
		PatchEvent patchEvent = appointment.CreatePatchEvent();
		return await _googleApi.PatchEvent(calendarId, patchEvent);
	}

	protected override async Task SyncSendAppointmentDeleteFromProvider(CachedGoogleAppointment appointment)
	{
		CachedGoogleCalendar cachedGoogleCalendar = appointment.Calendar as CachedGoogleCalendar;
		await _googleApi.DeleteEvent(cachedGoogleCalendar.ProviderCalendarItem.id, appointment.ProviderItem.id);
	}

	/// <summary>
	/// Finds the single instance of a recurring event that starts at originalStartDateTime. If no
	/// match is found, it reports an unexpected error and returns null, and callers then do
	/// nothing.
	/// </summary>
	private static async Task<Event> GetEventInstance(GoogleApi googleApi, string calendarId, string eventId, TZDateTime originalStartDateTime)
	{
		EventsResponse eventResponse = await googleApi.GetEventInstance(calendarId, eventId, originalStartDateTime);
		if (eventResponse.items.Count == 1)
		{
			return eventResponse.items[0];
		}
		// If the exact lookup does not return exactly one item and TimeZoneId is 0, all-day
		// instances are fetched and matched on their original date as a yyyy-MM-dd string.
		if (originalStartDateTime.TimeZoneId == 0)
		{
			//This is an all day event
			eventResponse = await googleApi.GetEventInstancesAllDay(calendarId, eventId, originalStartDateTime);
			var originalStartDate = originalStartDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
			Event returnEvent = eventResponse.items.Where(a => a.originalStartTime?.date == originalStartDate).FirstOrDefault();
			if (returnEvent != null)
			{
				return returnEvent;
			}
		}

		GlobalExceptionHandler.HandleUnexpectedError(new Exception("Unable to get Google EventInstance"));
		return null;
	}

	protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedGoogleAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
	{
		CachedGoogleCalendar cachedGoogleCalendar = appointment.Calendar as CachedGoogleCalendar;
		string calendarId = cachedGoogleCalendar.ProviderCalendarItem.id;

		Event googleEventInstance = await GetEventInstance(_googleApi, calendarId, appointment.ProviderItem.id, appointmentOccurrenceFields.OriginalStartDateTime);
		if (googleEventInstance != null)
		{
			// Patches the instance itself, not the series. The updated event Google returns is
			// then recorded as a modified occurrence on the cached parent.
			PatchEvent patchEvent = CachedGoogleAppointment.CreatePatchEvent(googleEventInstance.id, appointmentOccurrenceFields, googleEventInstance, cachedGoogleCalendar);
			Event updatedEvent = await _googleApi.PatchEvent(calendarId, patchEvent);

			appointment.UpdateModifiedOrDeletedOccurrences(updatedEvent);
		}
	}

	protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedGoogleAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
	{
		CachedGoogleCalendar cachedGoogleCalendar = appointment.Calendar as CachedGoogleCalendar;
		string calendarId = cachedGoogleCalendar.ProviderCalendarItem.id;
		Event googleEventInstance = await GetEventInstance(_googleApi, calendarId, appointment.ProviderItem.id, appointmentOccurrenceFields.OriginalStartDateTime);
		if (googleEventInstance != null)
		{
			// After Google deletes the instance, the local copy is marked "cancelled" so that
			// UpdateModifiedOrDeletedOccurrences records it as a deleted occurrence.
			await _googleApi.DeleteEvent(calendarId, googleEventInstance.id);
			googleEventInstance.status = "cancelled";
			appointment.UpdateModifiedOrDeletedOccurrences(googleEventInstance);
		}
	}



	public async Task InsertCalendar(string calendarID)
	{
		Calendar calendar = new()
		{
			id = calendarID
		};
		await _googleApi.InserCalendar(calendar);
	}

	/// <summary>
	/// Calls SetRecurrenceInfoExactDate with true for every Google recurrence.
	/// </summary>
	protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
	{
		SetRecurrenceInfoExactDate(recurrenceInfo, true);
	}

	public override string GetProviderItemID(Event item)
	{
		return item.GetID();
	}

	public override string GetProviderItemLastUpdated(Event item)
	{
		return item.GetLastUpdated();
	}

	public override string GetProviderItemID(Person item)
	{
		return item.GetID();
	}

	public override string GetProviderItemLastUpdated(Person item)
	{
		return item.GetLastUpdated();
	}

	/// <summary>
	/// Registers a subscription with the notification server, then opens a Google watch channel
	/// that runs until the end of the current UTC month.
	/// </summary>
	protected override async Task SubscribeCalendarNotificationsProvider(CachedGoogleCalendar cachedCalendar)
	{
		Guid subscriptionId = await new NotificationServerClient().RegisterSubscription(
			mCancellationToken,
			(byte)AccountType,
			ProviderAccountID,
			cachedCalendar.ProviderCalendarID);

		DateTime utcStart = DateTime.UtcNow;

		DateTime newEndOfMonth = await SubscripeAtGoogleForMonth(cachedCalendar, subscriptionId, DateTime.UtcNow);
		// If the month ends within five days of the start, for example three days away, a channel
		// for the next month is opened as well, so that notifications do not stop when the month
		// ends.
		if (utcStart.AddDays(5) > newEndOfMonth)
		{
			await SubscripeAtGoogleForMonth(cachedCalendar, subscriptionId, DateTime.UtcNow.AddMonths(1));
		}
	}

	/// <summary>
	/// Returns the first instant of the month after utcSubscriptionMonth. That value is returned
	/// even if it has already passed and no channel was opened.
	/// </summary>
	private async Task<DateTime> SubscripeAtGoogleForMonth(CachedGoogleCalendar cachedCalendar, Guid subscriptionId, DateTime utcSubscriptionMonth)
	{
		DateTime utcStart = DateTime.UtcNow;
		DateTime utcEndOfMonth = new DateTime(utcSubscriptionMonth.AddMonths(1).Year, utcSubscriptionMonth.AddMonths(1).Month, 1, 0, 0, 0, DateTimeKind.Utc);
		// Seconds from now until the end of the month, rounded up. With ten hours left this gives
		// 36000.
		int ttlSeconds = (int)Math.Ceiling((utcEndOfMonth - utcStart).TotalSeconds);
		if (ttlSeconds > 0)
		{
			//The .net Watch ttl parameters is in seconds. 
			//The GO webhook ttl is in milliseconds so we have written a special ttl parameter that sets the end time of the channel:
			string subscriptionMonth = utcSubscriptionMonth.ToString("yyyyMM", CultureInfo.InvariantCulture);
			// The id and the callback path contain both the subscription and the month, so the
			// channels for the current and the next month do not clash.
			Watch watch = new Watch()
			{
				//GO s a NON nullable id
				//Make it unique
				id = $"{subscriptionId}/{subscriptionMonth}",
				address = $"https://notifications.example/GoogleNotifications/Notify/{subscriptionId}/{subscriptionMonth}",
				type = "web_hook",
				_params = new WatchRequestParams()
				{
					ttl = ttlSeconds.ToString(CultureInfo.InvariantCulture)
				}
			};
			try
			{
				await _googleApi.WatchCalendar(cachedCalendar.ProviderCalendarID, watch);
			}
			catch (AccountSubscriptionAlreadyExistsException)
			{
			}
		}
		return utcEndOfMonth;
	}
	#endregion
}
