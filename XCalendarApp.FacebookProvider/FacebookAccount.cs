/*
 * Runs the receive-only sync of a Facebook account. One of the two scope methods must run first:
 * each attaches Facebook OAuth2 settings and a token source to a service scope, then resolves the
 * FacebookApi that the later calls use. The account exposes one fixed calendar. Syncing it fetches
 * events for each RSVP status, creates or updates cached appointments whose updated time or RSVP
 * changed, and then deletes cached appointments that no query returned. Sending changes back is
 * not supported, and background syncs are throttled to one per 15 minutes.
 */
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
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.OAuth2;
using XCalendarApp.FacebookProvider.ProviderTypes;
using PrideTia.Apps.Model.Settings;
using System;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using System.Collections.Generic;
using System.Linq;
using PrideTia.Apps.Model.Exceptions;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Text;
using Microsoft.Extensions.DependencyInjection;

namespace XCalendarApp.FacebookProvider
{
    public class FacebookAccount
        : AccountProviderBase<CachedFacebookCalendar, string, CachedFacebookAppointment,
            Event, CachedFacebookContacts, CachedFacebookContact, Friend, FacebookAppointmentDbData, AccountOptionsBase>
    {
        /// <summary>
        /// Null until CreateSyncScope or CreateSecurityScope runs, and replaced each time a scope
        /// is created.
        /// </summary>
        private FacebookApi _facebookApi;

        public FacebookAccount(
            IServiceProvider serviceProvider,
            IStorageManager<CachedFacebookCalendar, string, CachedFacebookAppointment, Event, CachedFacebookContact, Friend> storageManager,
            IExpandedDataManager expandedDataManager,
            IMediator mediator,
            IXTimeZoneHelper xTimeZoneHelper,
            Categories categories,
            ApplicationSettings applicationSettings
            )
            : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
        {
            //System doesn't allow to create birthdays from Facebook, they should already exist in the system calnedar
            mSupportedFeatures.BirthdaysFromContacts = false;
        }

        public override AccountType AccountType => AccountType.Facebook;

        protected override async Task CreateSyncScope(IServiceProvider scope)
        {
            await base.CreateSyncScope(scope);

            // The inner SetContext result is the target of the outer call, so both the settings
            // and the token storage land on the scope; token refreshes are handed to
            // base.OnTokenRefresh.
            ContextExtensions.SetContext<IOAuthTokenStorage>(
                ContextExtensions.SetContext<IOAuth2Settings>(scope, new OAuth2FacebookSettings()),
                new OAuthAccountTokenContext(this, t =>
                {
                    base.OnTokenRefresh(t);
                    return Task.CompletedTask;
                }));

            // Resolved only after both contexts are set, so the FacebookApi comes from the
            // prepared scope.
            _facebookApi = scope.GetRequiredService<FacebookApi>();
        }

        protected override async Task CreateSecurityScope(IServiceProvider scope, AccountSecurityInfo accountSecurityInfo)
        {
            await base.CreateSecurityScope(scope, accountSecurityInfo);

            // Unlike the sync scope, the token comes fixed from accountSecurityInfo and no refresh
            // callback is given.
            ContextExtensions.SetContext<IOAuthTokenStorage>(
                ContextExtensions.SetContext<IOAuth2Settings>(scope, new OAuth2FacebookSettings()),
                new OAuthFixedTokenContext(accountSecurityInfo));

            _facebookApi = scope.GetRequiredService<FacebookApi>();
        }

        protected override async Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo)
        {
            // Fails early with an authorization error when no access token is present, before any
            // API call is made.
            if (accountSecurityInfo == null || accountSecurityInfo.OAuth2AccessToken == null)
            {
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, Localizer.GetString("AuthorizationInformationMissing"));
            }

            // Relies on _facebookApi having been set by an earlier scope creation.
            FacebookProvider.ProviderTypes.User user = await this._facebookApi.GetCurrentUser();

            ProviderAccountInfo info = new ProviderAccountInfo()
            {
                ProviderAccountEMail = user.email,
                ProviderAccountID = user.id,
                DefaultAccountDescription = "Facebook"
            };

            return info;
        }

        /// <summary>
        /// Always exactly dallalin with a fixed ID. Changing that ID would orphan events stored
        /// under the old one.
        /// </summary>
        protected override async Task<ProviderCalendarList<string>> GetProviderCalendarList()
        {
            var calendarItems = new ProviderCalendarList<string>();
            calendarItems.Add(new ProviderCalendarInfo<string>()
                {
                    CalendarID = "DefaultEventsCalendarID",
                    Name = "Events calendar",
                    DefaultCategoryID = 8
                });
            return calendarItems;
        }

        //Do not sync greater than every 15 minutes
        const int MINUTES_MUST_PASS = 15;
        protected override bool IsSyncReceiveCalendarAllowed(CachedFacebookCalendar calendar, SyncReason syncReason)
        {
            if (syncReason == SyncReason.BackgroundInterval)
            {
                // Only BackgroundInterval syncs are throttled: when WithinMinutes reports that the
                // last receive attempt lies inside MINUTES_MUST_PASS, the skip is logged and the
                // sync is refused. Other reasons go straight to the base rule.
                if (WithinMinutes(calendar.LastReceiveAttempt, MINUTES_MUST_PASS))
                {
                    this.LogSync(String.Format("SYNC SKIPPED {0},{1},{2}", syncReason, calendar.LastReceiveAttempt, MINUTES_MUST_PASS), calendar);
                    return false;
                }
            }

            return base.IsSyncReceiveCalendarAllowed(calendar, syncReason);
        }

        protected override async Task SyncReceiveCalendarFromProvider(CachedFacebookCalendar cachedFacebookCalendar, SyncResult syncResult)
        {
            List<Event> allEventsList = new List<Event>();

            // Events are requested from MaxHistoryDataInMonths before now; with a setting of 12,
            // the fetch starts a year back.
            DateTime historicalBeginDate = DateTime.Now.AddMonths(-_applicationSettings.MaxHistoryDataInMonths);
            //Events list
            var rsvpOptions = new[] { RSVPstatus.attending, RSVPstatus.created, RSVPstatus.declined, RSVPstatus.maybe, RSVPstatus.not_replied };
            // One request is made for each of the five RSVP statuses, and the results are appended
            // without de-duplication.
            foreach (RSVPstatus rsvpOption in rsvpOptions)
            {
                List<Event> response = await _facebookApi.GetEvents(historicalBeginDate, rsvpOption);
                allEventsList.AddRange(response);
            }


            using (var unitOfWork = GetUnitOfWork())
            {
                //Add/Update new events
                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (Event item in allEventsList)
                    {
                        var existingAppointment = mStorageManager.GetAppointmentByProviderID(unitOfWork, cachedFacebookCalendar.CalendarID, GetProviderItemID(item));
                        if (existingAppointment == null)
                        {
                            SyncReceiveAppointmentCreateOrUpdate(transaction, cachedFacebookCalendar, item, syncResult);
                        }
                        else
                        {
                            // An RSVP difference alone counts as a change, so a new reply is
                            // applied even when updated_time matches.
                            bool hasChanged = (item.updated_time != existingAppointment.ProviderItem.updated_time) || (item.RsvpStatus != existingAppointment.ProviderItem.RsvpStatus);
                            if (hasChanged)
                            {
                                SyncReceiveAppointmentCreateOrUpdate(transaction, cachedFacebookCalendar, item, syncResult);
                            }
                        }
                    }

                    // All creates and updates commit together before the delete pass starts.
                    transaction.Commit();

                }


                //Delete Deleted Items.  Only will check for historical beginning date.
                var dTimeCheck = UtcDateTime.Today.AddMonths((-_applicationSettings.MaxHistoryDataInMonths) + 1);

                // The delete cut-off is one month later than the fetch start: with 12 months of
                // history, events were fetched from 12 months back, but the storage manager gets a
                // cut-off 11 months back. This keeps cached items near the edge of the fetch
                // window out of the delete check.
                List<CachedFacebookAppointment> cachedItems = mStorageManager.GetAppointmentsNonHistoric(unitOfWork, cachedFacebookCalendar.CalendarID, dTimeCheck);

                using (ITransaction transaction = unitOfWork.StartTransaction())
                {
                    foreach (CachedFacebookAppointment item in cachedItems)
                    {
                        Event existingProviderItem = item.ProviderItem;

                        // Cached appointments that have no provider item are left alone.
                        if (existingProviderItem != null)
                        {
                            // A cached appointment whose ID matches no fetched event is deleted
                            // locally; allEventsList is scanned in full for each cached item.
                            if (!allEventsList.Where(e=> GetProviderItemID(e) == GetProviderItemID(existingProviderItem)).Any())
                            {
                                SyncReceiveAppointmentDelete(transaction, cachedFacebookCalendar, GetProviderItemID(existingProviderItem), syncResult);
                            }
                        }
                    }

                    transaction.Commit();
                }

            }
        }

        protected override async Task SyncReceiveContactsFromProvider(SyncResult syncResult)
        {
        }

        protected override Task<Event> SyncSendAppointmentAddToProvider(CachedFacebookAppointment appointment)
        {
            // Every send method throws, which matches the calendar's IsAddAllowed being false and
            // the appointment's read-only reason.
            throw ExceptionCreator.CreateNotImplementedException("SyncSendAppointmentAddToProvider");
        }

        protected override Task<Event> SyncSendAppointmentUpdateToProvider(CachedFacebookAppointment appointment)
        {
            throw ExceptionCreator.CreateNotImplementedException("SyncSendAppointmentUpdateToProvider");
        }

        protected override Task SyncSendAppointmentDeleteFromProvider(CachedFacebookAppointment appointment)
        {
            throw ExceptionCreator.CreateNotImplementedException("SyncSendAppointmentDeleteFromProvider");
        }

        protected override Task SyncSendAppointmentOccurrenceUpdateToProvider(CachedFacebookAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            throw ExceptionCreator.CreateNotImplementedException("SyncSendAppointmentOccurrenceUpdateToProvider");
        }

        protected override Task SyncSendAppointmentOccurrenceDeleteFromProvider(CachedFacebookAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields)
        {
            throw ExceptionCreator.CreateNotImplementedException("SyncSendAppointmentOccurrenceDeleteFromProvider");
        }

        public override string GetProviderItemID(Event evt)
        {
            // GetID returns null for a null event instead of throwing.
            return evt.GetID();
        }

        public override string GetProviderItemLastUpdated(Event evt)
        {
            return evt.GetLastUpdated();
        }

        public override string GetProviderItemID(Friend item)
        {
            return item.GetID();
        }

        public override string GetProviderItemLastUpdated(Friend item)
        {
            return item.GetLastUpdated();
        }

        protected override async Task SubscribeAccountNotificationsProvider()
        {
            // Registers this account type, cast to a byte, and ProviderAccountID with the
            // notification server.
            Guid guidId = await new NotificationServerClient().RegisterSubscription(base.mCancellationToken, (byte)AccountType, ProviderAccountID);
        }
    }
}
