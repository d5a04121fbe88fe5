/*
 * Connects one calendar account of the Microsoft type to the shared provider base. It builds a
 * service scope with the OAuth settings and token storage, and resolves the API client from that
 * scope. It then pulls calendars, events and contacts in paged delta rounds and writes them
 * through transactions. Local changes go back as creates, patches, meeting responses or deletes.
 * Push-notification subscriptions are created or renewed per calendar. Each request goes through
 * the _microsoftApi field, which is set by whichever scope method ran last.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using XCalendarApp.Common;
using XCalendarApp.Common.CalendarPushNotifications;
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;

namespace XCalendarApp.MicrosoftProvider
{
	public class MicrosoftAccount : AccountProviderBase<CachedMicrosoftCalendar, MicrosoftProvider.ProviderTypes.Calendar, CachedMicrosoftAppointment, MicrosoftProvider.ProviderTypes.Event, CachedMicrosoftContacts, CachedMicrosoftContact, MicrosoftProvider.ProviderTypes.Contact, MicrosoftAppointmentDbData, AccountOptionsBase>
	{
		/// <summary>
		/// Set only by CreateSyncScope or CreateSecurityScope, so one of them must run before any
		/// sync or account check uses it.
		/// </summary>
		private MicrosoftApi _microsoftApi;

		public MicrosoftAccount(IServiceProvider serviceProvider, IStorageManager<CachedMicrosoftCalendar, MicrosoftProvider.ProviderTypes.Calendar, CachedMicrosoftAppointment, MicrosoftProvider.ProviderTypes.Event, CachedMicrosoftContact, MicrosoftProvider.ProviderTypes.Contact> storageManager, IExpandedDataManager expandedDataManager,
			BraneLin.Apps.Common.Mediator.IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
			: base (serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
		{
			// Empty
		}

		public override AccountType AccountType
		{
			get
			{
				return AccountType.Microsoft;
			}
		}

		/// <summary>
		/// Sync scope: token storage is bound to this account, and refreshed tokens are passed to
		/// OnTokenRefresh; the refresh is reported as already complete.
		/// </summary>
		protected override async Task CreateSyncScope(IServiceProvider scope)
		{
			await base.CreateSyncScope(scope);
			scope
				.SetContext<IOAuth2Settings>(new OAuth2MicrosoftSettings())
				.SetContext<IOAuthTokenStorage>(new OAuthAccountTokenContext(this, (t) => { OnTokenRefresh(t); return Task.CompletedTask; }));

			// Resolved only after both contexts are set, so the client comes from a scope that
			// already carries the settings and token storage.
			_microsoftApi = scope.GetRequiredService<MicrosoftApi>();
		}

		/// <summary>
		/// Security scope: the tokens in accountSecurityInfo are used as they are, with no
		/// account-bound refresh callback, for checking credentials before the account is stored.
		/// </summary>
		protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
		{
			await base.CreateSecurityScope(scope, accountSecurityInfo);
			scope
				.SetContext<IOAuth2Settings>(new OAuth2MicrosoftSettings())
				.SetContext<IOAuthTokenStorage>(new OAuthFixedTokenContext(accountSecurityInfo));

			_microsoftApi = scope.GetRequiredService<MicrosoftApi>();
		}

		protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
		{
			// Fails before any network call when there is no access token at all.
			if (accountSecurityInfo == null || accountSecurityInfo.OAuth2AccessToken == null)
				throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));

			var user = await _microsoftApi
				.GetCurrentUser();

			var emailAddress = user.EmailAddress;
			// A display name from the provider wins, and the mailbox-derived label is used only
			// when it is null.
			return new ProviderAccountInfo
			{
				ProviderAccountEMail = emailAddress,
				ProviderAccountID = user.Id,
				DefaultAccountDescription = user.DisplayName ?? GetAccountDescription(emailAddress)
			};
		}

		/// <summary>
		/// Matching is case-insensitive and the first hit wins in the order written, so an address
		/// containing both "live" and "office" yields "Live"; anything unmatched yields
		/// "Microsoft".
		/// </summary>
		private static string GetAccountDescription(string email)
		{
			if (email.ToLowerInvariant().Contains("hotmail"))
				return "Hotmail";
			if (email.ToLowerInvariant().Contains("outlook.com"))
				return "Outlook.com";
			if (email.ToLowerInvariant().Contains("live"))
				return "Live";
			if (email.ToLowerInvariant().Contains("office"))
				return "Office 365";
			return "Microsoft";
		}

		protected override async Task<ProviderCalendarList<MicrosoftProvider.ProviderTypes.Calendar>> GetProviderCalendarList()
		{
			var calendars = await _microsoftApi
				.GetCalendars();

			CheckCancelled();

			var result = new ProviderCalendarList<MicrosoftProvider.ProviderTypes.Calendar>();
			foreach (var xCalendar in calendars)
			{
				// No time zone is taken from the provider; the default category is derived from
				// the calendar name.
				var calendarInfo = new ProviderCalendarInfo<MicrosoftProvider.ProviderTypes.Calendar>
				{
					CalendarID = xCalendar.Id,
					Name = xCalendar.Name,
					TimezoneId = null,
					ProviderItem = xCalendar
				};
				calendarInfo.DefaultCategoryID =
					GetCalendarCategoryIDFromName(calendarInfo.Name);

				result.Add(calendarInfo);
			}

			return result;
		}

		/// <summary>
		/// Delta sync of one calendar's events within the expanded date range, fetched in pages of
		/// up to 50 changes.
		/// </summary>
		protected override async Task SyncReceiveCalendarFromProvider(CachedMicrosoftCalendar cachedMicrosoftCalendar, SyncResult syncResult)
		{
			var maxChangesReturned = 50;

			var syncRange = _expandedDataManager.GetCurrentRange();
			var syncStartDateTime = syncRange.UtcExpandedStartDateTime;
			var syncEndDateTime = syncRange.UtcExpandedEndDateTime;

			// A null stored state means no earlier sync, so the first request asks for a full
			// listing of the range.
			var deltaToken = cachedMicrosoftCalendar.SyncState;
			string skipToken = null;

			int totalChangeCount = 0;
			bool firstSync;
			do
			{
				int responseChangeCount = 0;

				// On a first sync the loop always runs at least one more round. For example, round
				// one starts with no token, receives delta token D1 and no skip token, and
				// continues; round two asks with D1, gets no skip token, and ends.
				firstSync = (deltaToken == null);

				MicrosoftProvider.ProviderTypes.SyncEventsResponse syncList;
				try
				{
					syncList = await _microsoftApi
						.SyncEvents(cachedMicrosoftCalendar.ProviderCalendarID, maxChangesReturned, syncStartDateTime.DateTime, syncEndDateTime.DateTime, deltaToken, skipToken);
				}
				catch (AccountRequestException rex)
				{
					// Only a rejected delta token is recovered from. The tokens are cleared and
					// the request is repeated once as a fresh first sync; every other request
					// error propagates.
					if (rex.HasHttpStatusCode(HttpStatusCode.Gone) && responseChangeCount == 0 && deltaToken != null) // '410 Gone', indicates that the sync token is no longer valid
					{
						// If sync token is no longer valid, a "410 Gone" status code is returned. In this case, your application must clear its cache and retry, starting from the time of writing
						skipToken = null;
						deltaToken = null;
						firstSync = true;

						syncList = await _microsoftApi
							.SyncEvents(cachedMicrosoftCalendar.ProviderCalendarID, maxChangesReturned, syncStartDateTime.DateTime, syncEndDateTime.DateTime, deltaToken, skipToken);
					}
					else
					{
						throw;
					}
				}

				CheckCancelled();

				// A page without a delta token keeps the previous one. The skip token is always
				// replaced, and null ends the paging unless this is a first sync.
				deltaToken = syncList.GetDeltaToken() ?? deltaToken;
				skipToken = syncList.GetSkipToken();

				if (syncList.value != null)
				{
					responseChangeCount = syncList.value.Count;
					totalChangeCount += responseChangeCount;
					LogSync("Response change count: " + responseChangeCount.ToString(), cachedMicrosoftCalendar);

					using (var unitOfWork = GetUnitOfWork())
					{
						using (var transaction = unitOfWork.StartTransaction())
						{
							// Events with no series master are standalone items or series masters;
							// the rest are instances belonging to a recurring series.
							var singles = syncList.value
								.Where(ev => string.IsNullOrEmpty(ev.SeriesMasterId))
								.ToList();
							var occurences = syncList.value
								.Where(ev => !string.IsNullOrEmpty(ev.SeriesMasterId))
								.ToList();

							foreach (var ev in singles)
							{
								// Deleted and cancelled items both fall through to the local
								// delete.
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

							// Instances are grouped per series and attached to the stored master.
							// Instances whose master is not found in storage are skipped.
							foreach (var occurence in occurences.GroupBy(ev => ev.SeriesMasterId).ToList())
							{
								var seriesMasterId = occurence.Key;
								var appointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedMicrosoftCalendar.CalendarID, seriesMasterId);
								if (appointment != null)
								{
									// Create or update one occurrences for existing recurring series
									foreach (var occurrenceEvent in occurence)
									{
										appointment.AddOccurrence(occurrenceEvent);
									}

									UpdateAppointmentAndExpanded(transaction, appointment);

									// Make sure it gets reported as visible update in case we did not
									// add an update for any existing occurrence.
									syncResult.UpdateRange.AddAppointment(appointment);
									// Counted once per series, however many instances the page
									// carried.
									syncResult.Added++;
								}
							}

							// Each page is committed on its own, so pages already written stay
							// stored if a later page fails.
							transaction.Commit();
						}
					}
				}
			} while ((skipToken != null) || firstSync);

			// The delta token is stored only after all pages succeed. A failed sync therefore
			// repeats from the old token next time.
			cachedMicrosoftCalendar.SyncState = deltaToken;
			using (var unitOfWork = GetUnitOfWork())
			{
				using (var transaction = unitOfWork.StartTransaction())
				{
					mStorageManager
						.UpdateCalendar(transaction, cachedMicrosoftCalendar);
					transaction.Commit();
				}
			}
		}

		/// <summary>
		/// Runs before a stored recurring master is overwritten. Its instance lists are emptied, so
		/// they are rebuilt from the instances in the current sync rather than mixing with stale
		/// ones.
		/// </summary>
		protected override void BeforeSyncReceiveAppointmentUpdate(CachedMicrosoftAppointment existingAppointment)
		{
			if (existingAppointment.IsRecurrence)
			{
				// Microsoft delta-required sync does not return all events, because recurrences are also
				// served in parts. So we empty the occurences, so we don't keep only the ones updated
				// after a previous sync.
				existingAppointment.Occurences = new List<MicrosoftProvider.ProviderTypes.Event>();
				existingAppointment.ModifiedOrDeletedOccurences = new List<MicrosoftProvider.ProviderTypes.Event>();
			}
		}

		/// <summary>
		/// Same paging and token rules as the event sync, with pages of up to 250 contacts and a
		/// state shared by the whole account.
		/// </summary>
		protected async override Task SyncReceiveContactsFromProvider(SyncResult syncResult)
		{
			var maxChangesReturned = 250;

			var deltaToken = LastContactsSyncState;
			string skipToken = null;

			int totalChangeCount = 0;
			bool firstSync;
			do
			{
				int responseChangeCount = 0;

				firstSync = (deltaToken == null);

				MicrosoftProvider.ProviderTypes.SyncContactsResponse syncList;
				try
				{
					syncList = await _microsoftApi
						.SyncContacts(maxChangesReturned, deltaToken, skipToken);
				}
				catch (AccountRequestException rex)
				{
					if (rex.HasHttpStatusCode(HttpStatusCode.Gone) && responseChangeCount == 0 && deltaToken != null) // '410 Gone', indicates that the sync token is no longer valid
					{
						// If sync token is no longer valid, a "410 Gone" status code is returned. In this case, your application must clear its cache and retry, starting from the time of writing
						skipToken = null;
						deltaToken = null;
						firstSync = true;

						syncList = await _microsoftApi
							.SyncContacts(maxChangesReturned, deltaToken, skipToken);
					}
					else
					{
						throw;
					}
				}

				CheckCancelled();

				deltaToken = syncList.GetDeltaToken() ?? deltaToken;
				skipToken = syncList.GetSkipToken();

				if (syncList.value != null)
				{
					responseChangeCount = syncList.value.Count;
					totalChangeCount += responseChangeCount;
					LogSync("Contacts Sync Response change count: " + responseChangeCount.ToString());

					using (var unitOfWork = GetUnitOfWork())
					{
						using (var transaction = unitOfWork.StartTransaction())
						{
							foreach (var ev in syncList.value)
							{
								if (!ev.IsDeleted())
								{
									// Contacts with neither a birthday nor email addresses are
									// removed locally, just like deleted ones.
									if ((ev.Birthday != null) || (ev.EmailAddresses != null))
									{
										SyncReceiveContactCreateOrUpdate(transaction, ev, syncResult);
										continue;
									}
								}

								SyncReceiveContactDelete(transaction, ev, syncResult);
							}

							transaction.Commit();
						}
					}
				}
			} while ((skipToken != null) || firstSync);

			using (var unitOfWork = GetUnitOfWork())
			{
				using (var transaction = unitOfWork.StartTransaction())
				{
					// The contact state is saved only after the last page, in its own transaction.
					UpdateLastContactsSyncState(transaction, deltaToken);

					transaction.Commit();
				}
			}
		}

        protected override async Task<MicrosoftProvider.ProviderTypes.Event> SyncSendAppointmentAddToProvider(CachedMicrosoftAppointment appointment)
		{
			// The event is created in the provider calendar that belongs to the appointment's
			// local calendar.
			var selectedCalendar = appointment.Calendar as CachedMicrosoftCalendar;

			// Create new Event
			var newEvent = appointment.CreateNewProviderItem();
            return await _microsoftApi.AddEvent(selectedCalendar.ProviderCalendarItem.Id, newEvent);
		}

        protected override async Task<MicrosoftProvider.ProviderTypes.Event> SyncSendAppointmentUpdateToProvider(CachedMicrosoftAppointment appointment)
		{
			var selectedCalendar = appointment.Calendar as CachedMicrosoftCalendar;
			var selectedCalendarID = selectedCalendar.ProviderCalendarItem.Id;

			MicrosoftProvider.ProviderTypes.Event newEvent;

            // An invitee cannot edit the meeting, so only the RSVP is sent. A response is
            // requested unless the item explicitly says otherwise.
            if (appointment.IsMeeting && !appointment.IsUserOrganizer)
            {
				// Send event response
				await _microsoftApi.RespondToEvent(appointment.ProviderItem.Id, appointment.RsvpStatus, appointment.ProviderItem.ResponseRequested ?? true);

				// After accepting or tentatively accepting, the event is fetched again to get the
				// server's state.
				if (appointment.RsvpStatus != RsvpType.Decline)
                {
					// Receive event by requesting again
					newEvent = await _microsoftApi.GetEvent(appointment.ProviderItem.Id);
                }
				else
                {
					// A declined event is not fetched again; the local provider copy is returned
					// and only marked as declined.
					newEvent = appointment.ProviderItem;

					if (newEvent.ResponseStatus != null)
						newEvent.ResponseStatus.Response = "Declined";
                }
			}
			else
            {
				// Send new event
				var newEventInfo = appointment.CreatePatchEvent();
				// Organizers and non-meeting appointments send a patch built from the local
				// fields, and the server's returned event becomes the result.
				newEvent = await _microsoftApi.PatchEvent(newEventInfo);
			}

			return newEvent;
		}

        protected override async Task SyncSendAppointmentDeleteFromProvider(CachedMicrosoftAppointment appointment)
		{
			var selectedCalendar = appointment.Calendar;

			// A 404 counts as success, since the event is already gone on the server.
			try
			{
			await _microsoftApi.DeleteEvent(appointment.ProviderItem.Id);
			}
			catch (AccountRequestException ex)
			{
				// Igore if not found
				if (!ex.HasHttpStatusCode(HttpStatusCode.NotFound))
					throw;
            }
		}

        protected override async Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedMicrosoftAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
			var selectedCalendar = appointment.Calendar as CachedMicrosoftCalendar;
			var selectedCalendarID = selectedCalendar.ProviderCalendarItem.Id;

			// The series instance is located by its original start time. If none matches, nothing
			// is sent.
			var oldProviderItem = appointment.GetEventInstance(appointmentOccurrenceFields.OriginalStartDateTime);

			if (oldProviderItem != null)
			{
				// As with whole events, an invitee may only respond to the instance, while an
				// organizer patches it.
				if (appointment.IsMeeting && !appointment.IsUserOrganizer)
				{
					// Send event response
					await _microsoftApi.RespondToEvent(oldProviderItem.Id, appointmentOccurrenceFields.RsvpStatus, oldProviderItem.ResponseRequested ?? true);
				}
				else
				{
					// Send updated occurrence
					var newEventInfo = CachedMicrosoftAppointment.CreatePatchEvent(oldProviderItem.Id, appointmentOccurrenceFields, oldProviderItem, selectedCalendar);
					var exception = await _microsoftApi.PatchEvent(newEventInfo);
				}
			}
		}

        protected override async Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedMicrosoftAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
		{
			// Deletes the matching series instance by its own ID. A missing instance is skipped
			// silently.
			var oldProviderItem = appointment.GetEventInstance(appointmentOccurrenceFields.OriginalStartDateTime);

			if (oldProviderItem != null)
			{
				// Delete exception occurrence
                await _microsoftApi.DeleteEvent(oldProviderItem.Id);
			}
		}

		/// <summary>
		/// Marks recurrences as exact-date so they are kept as date-exact series for this provider.
		/// </summary>
		protected override void CorrectProviderSpecificRecurrenceInfo(RecurrenceInfo recurrenceInfo)
		{
			// Microsoft provider supports exact-date recurrences
			SetRecurrenceInfoExactDate(recurrenceInfo, true);
		}

		/// <summary>
		/// Item IDs and last-updated markers come straight from the provider objects, for events
		/// and contacts alike.
		/// </summary>
		public override string GetProviderItemID(MicrosoftProvider.ProviderTypes.Event item)
		{
			return item.GetID();
		}
		public override string GetProviderItemLastUpdated(MicrosoftProvider.ProviderTypes.Event item)
		{
			return item.GetLastUpdated();
		}

		public override string GetProviderItemID(MicrosoftProvider.ProviderTypes.Contact item)
		{
			return item.GetID();
		}
		public override string GetProviderItemLastUpdated(MicrosoftProvider.ProviderTypes.Contact item)
		{
			return item.GetLastUpdated();
		}

		/// <summary>
		/// Subscriptions are renewed every day.
		/// </summary>
		protected override int SubscriptionRenewalDays => 1;

        protected override async Task SubscribeCalendarNotificationsProvider(CachedMicrosoftCalendar cachedCalendar)
		{
			// Registers with the notification server on every call, even when only renewing. The
			// returned ID is used only if a new provider subscription is created.
			var subscriptionId = await new NotificationServerClient().RegisterSubscription(
				mCancellationToken, (byte)AccountType, ProviderAccountID, cachedCalendar.ProviderCalendarID);

			var providerSubscriptionID = cachedCalendar.NotificationSubscriptionProviderID;
			// No stored provider subscription: create one and remember its ID on the cached
			// calendar.
			if (string.IsNullOrEmpty(providerSubscriptionID))
			{
				// No subscription available, create it
				providerSubscriptionID = await SubscribeAtMicrosoft(cachedCalendar, subscriptionId);
				cachedCalendar.NotificationSubscriptionProviderID = providerSubscriptionID;
				return;
			}

			// Exists, try to renew
			try
			{
				await RenewSubscriptionAtMicrosoft(cachedCalendar, providerSubscriptionID);
			}
			catch (Exception ex)
			{
				// Log but ignore and try to create again
				GlobalExceptionHandler.HandleUnexpectedError(ex);
				providerSubscriptionID = await SubscribeAtMicrosoft(cachedCalendar, subscriptionId);
				cachedCalendar.NotificationSubscriptionProviderID = providerSubscriptionID;
			}
		}

		private async Task<string> SubscribeAtMicrosoft(CachedMicrosoftCalendar cachedCalendar, Guid subscriptionId)
		{
			// Watches creates, updates and deletes on this calendar's events. Notifications go to
			// a callback path that carries the notification server's subscription ID.
			var subscriptionRequest = new MicrosoftProvider.ProviderTypes.SubscriptionRequest
			{
				ODataType = "#Microsoft.OutlookServices.PushSubscription",
				Resource = $"https://outlook.office.com/api/v2.0/me/calendars('{cachedCalendar.ProviderCalendarID}')/events",
				NotificationURL = $"{"https://www.notifications.example"}/MicrosoftNotifications/Notify/{subscriptionId}",
				ChangeType = "Created, Updated, Deleted"
			};

			var result = await _microsoftApi.CreateSubscription(subscriptionRequest);
			return result.Id;
		}

		private async Task RenewSubscriptionAtMicrosoft(CachedMicrosoftCalendar cachedCalendar, string providerSubscriptionID)
		{
			// A renewal sends only the type marker, together with the existing provider
			// subscription ID.
			var subscriptionRequest = new MicrosoftProvider.ProviderTypes.SubscriptionRequest
			{
				ODataType = "#Microsoft.OutlookServices.PushSubscription"
			};

			await _microsoftApi.RenewSubscription(subscriptionRequest, providerSubscriptionID);
		}

	}
}
