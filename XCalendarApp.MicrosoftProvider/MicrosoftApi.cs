/*
 * Wraps the Outlook REST v2.0 calendar and contact endpoints for the signed-in user. Each public
 * method builds a URL relative to BaseApiUrl and passes it to the base class's GetData, PostData,
 * PatchData or DeleteData helpers, which make the OAuth JSON request. The two sync methods add an
 * OData change-tracking header and continue from either a skip token or a delta token. When a
 * request fails, the base class calls HandleProviderResponseErrorContent, which turns certain
 * Microsoft error codes into typed exceptions.
 */
using System.Net;
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using XCalendarApp.Common.Json;
using XCalendarApp.Model.Data;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.Json;

namespace XCalendarApp.MicrosoftProvider
{
    public class MicrosoftApi : OAuthJsonApiBase
    {
        /// <summary>
        /// Every relative URL built below is resolved against this root by the base class.
        /// </summary>
        protected override string BaseApiUrl => "https://outlook.office.com/api/v2.0";

        public MicrosoftApi(IContextAccessor<ICancellationContext> cancellationContextAccessor, ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest, ScopedWebRequest scopedWebRequest) : base(cancellationContextAccessor, scopedOAuthJsonWebRequest, scopedWebRequest) { }

        public async Task<User> GetCurrentUser()
        {
            string relativeUrl = "/me";
            return await this.GetData<User>(relativeUrl);
        }

        public async Task<List<Calendar>> GetCalendars()
        {
            // Only one request is made, so at most the first 100 calendars come back and no
            // further pages are fetched.
            var maxResults = 100;
            var relativeUrl = $"/me/calendars?$top={maxResults}";
            var data = await RequestMicrosoftData<CalendarsResponse>(relativeUrl);
            return data.value;
        }

        /// <summary>
        /// Returns a single page of events whose occurrences fall between syncStartDateTime and
        /// syncEndDateTime, written as RFC 3339 strings.
        /// </summary>
        public async Task<SyncEventsResponse> SyncEvents(string calendarId, int maxResults, DateTime syncStartDateTime, DateTime syncEndDateTime, string deltaToken, string skipToken)
        {
            string relativeUrl = string.Format("/me/calendars/{0}/calendarview?startDateTime={1}&endDateTime={2}", WebUtility.UrlEncode(calendarId), syncStartDateTime.ToRfc3339String(), syncEndDateTime.ToRfc3339String());
            // A skip token continues a page sequence that is in progress, so it wins over a delta
            // token; when both are null, a fresh change-tracking round starts.
            if (skipToken != null)
            {
                relativeUrl += string.Format("&$skiptoken={0}", skipToken);
            }
            else if (deltaToken != null)
            {
                relativeUrl += string.Format("&$deltatoken={0}", deltaToken);
            }

            // odata.track-changes asks the service to return a delta token at the end of the
            // sequence, and odata.maxpagesize caps how many items each page holds.
            var headers = new Dictionary<string, string> {
                { "Prefer", $"odata.track-changes, odata.maxpagesize={maxResults}" }
            };

            // The field list comes last, after any token, so every page asks for the same
            // properties.
            relativeUrl += "&$select=id,changeKey,categories,createdDateTime,lastModifiedDateTime,subject,bodyPreview,body,importance,start,end,reminderMinutesBeforeStart," +
                "isReminderOn,location,responseStatus,showAs,isAllDay,isCancelled,isOrganizer,responseRequested,type,seriesMasterId,attendees,recurrence,originalEndTimeZone," +
                "originalStartTimeZone,originalStart,organizer,iCalUId,webLink,onlineMeeting";

            var result = await RequestMicrosoftData<SyncEventsResponse>(relativeUrl, headers);
            return result;
        }

        public async Task<Event> GetEvent(string eventId)
        {
            var relativeUrl = "";

            relativeUrl = string.Format("/me/events/{0}", WebUtility.UrlEncode(eventId));

            var headers = new Dictionary<string, string>
            {
            };

            var data = await RequestMicrosoftData<Event>(relativeUrl, headers);
            return data;
        }

        /// <summary>
        /// Accept, Tentative and Decline map to the service's response action names. Any other
        /// RsvpType value returns at once and sends no request.
        /// </summary>
        public async Task RespondToEvent(string eventId, RsvpType rsvpType, bool sendResponse)
        {
            var action = "";
            switch (rsvpType)
            {
                case RsvpType.Accept:
                    action = "accept";
                    break;

                case RsvpType.Tentative:
                    action = "tentativelyaccept";
                    break;

                case RsvpType.Decline:
                    action = "decline";
                    break;
                default:
                    return;
            }

            var relativeUrl = string.Format("/me/events/{0}/{1}", WebUtility.UrlEncode(eventId), action);
            var newResponse = new ResponseToEvent
            {
                SendResponse = sendResponse
            };
            // The action endpoints take only the SendResponse flag, and the reply body is typed as
            // object.
            await PostData<object, ResponseToEvent>(relativeUrl, newResponse);
        }

        public async Task<Event> AddEvent(string calendarId, Event newEvent)
        {
            var relativeUrl = string.Format("/me/calendars/{0}/events", WebUtility.UrlEncode(calendarId));
            // Posts to the chosen calendar's events collection and returns the event as the
            // service stored it.
            return await PostData<Event, Event>(relativeUrl, newEvent);
        }

        /// <summary>
        /// The target event is taken from patchEvent.Id, so the caller must set it. Only what the
        /// PatchEvent object carries is sent.
        /// </summary>
        public async Task<Event> PatchEvent(PatchEvent patchEvent)
        {
            var relativeUrl = string.Format("/me/events/{0}", WebUtility.UrlEncode(patchEvent.Id));

            return await PatchData<Event, PatchEvent>(relativeUrl, patchEvent);
        }

        public async Task<object> DeleteEvent(string eventId)
        {
            var relativeUrl = string.Format("/me/events/{0}", WebUtility.UrlEncode(eventId));
            return await DeleteData(relativeUrl);
        }

        public async Task<CreateSubscriptionResponse> CreateSubscription(SubscriptionRequest request)
        {
            const string url = "/me/subscriptions";
            return await this.PostData<CreateSubscriptionResponse, SubscriptionRequest>(url, request);
        }

        public async Task<CreateSubscriptionResponse> RenewSubscription(SubscriptionRequest request, string providerSubscriptionID)
        {
            // Uses the OData key syntax to address one subscription, and the renewal is sent as a
            // PATCH with the same request body type as creation.
            var url = $"/me/subscriptions('{providerSubscriptionID}')";
            return await this.PatchData<CreateSubscriptionResponse, SubscriptionRequest>(url, request);
        }

        /// <summary>
        /// Uses the same token rules and paging header as SyncEvents, but over all of the user's
        /// contacts and with no date window.
        /// </summary>
        public async Task<SyncContactsResponse> SyncContacts(int maxResults, string deltaToken, string skipToken)
        {
            string relativeUrl = "/me/contacts?$select=EmailAddresses,DisplayName,Birthday,LastModifiedDateTime";
            if (skipToken != null)
            {
                relativeUrl += string.Format("&$skiptoken={0}", skipToken);
            }
            else if (deltaToken != null)
            {
                relativeUrl += string.Format("&$deltatoken={0}", deltaToken);
            }

            var headers = new Dictionary<string, string> {
                { "Prefer", $"odata.track-changes, odata.maxpagesize={maxResults}" }
            };

            var result = await RequestMicrosoftData<SyncContactsResponse>(relativeUrl, headers);
            return result;
        }
        
        /// <summary>
        /// Forwards to GetData. Headers are optional, and T must have a parameterless constructor.
        /// </summary>
        protected async Task<T> RequestMicrosoftData<T>(string param, Dictionary<string, string> requestHeaders = null) where T : new() => await GetData<T>(param, requestHeaders);

        /// <summary>
        /// Reads the Microsoft error JSON from the failed response. "MailboxNotEnabledForRESTAPI"
        /// and "MailboxNotSupportedForRESTAPI" become AccountNotYetMigratedException.
        /// "ErrorAccountSuspend" and "ErrorMessageSubmissionBlocked" become
        /// AccountMailBlockedException, using the error message, or the code when the message is
        /// null. Any other code yields "message (code)". A body without an error object returns
        /// null.
        /// </summary>
        protected override string HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string requestData)
        {
            try
            {
                var microsoftError = JsonUtility.DecodeJson<MicrosoftErrorResponse>(httpException.ResponseContent);
                if (microsoftError != null && microsoftError.error != null)
                {
                    if (microsoftError.error.code == "MailboxNotEnabledForRESTAPI" || microsoftError.error.code == "MailboxNotSupportedForRESTAPI")
                        throw new AccountNotYetMigratedException(microsoftError.error.message ?? microsoftError.error.code);

                    if (microsoftError.error.code == "ErrorAccountSuspend" || microsoftError.error.code == "ErrorMessageSubmissionBlocked")
                        throw new AccountMailBlockedException(microsoftError.error.message ?? microsoftError.error.code);

                    return $"{microsoftError.error.message} ({microsoftError.error.code})";
                }
            }
            catch (AccountNotYetMigratedException)
            {
                // Rethrown as is, so the typed exception reaches the caller instead of being
                // replaced.
                throw;
            }

            return null;
        }

    }
}
