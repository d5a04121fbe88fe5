/*
 * Wraps the Microsoft Graph v1.0 REST calls the calendar app makes: the signed-in user, calendars,
 * events, RSVP replies, change-notification subscriptions and contacts. Each method builds a path
 * relative to BaseApiUrl and passes it to the inherited GetData, PostData, PatchData, DeleteData
 * or ExecuteGetLink helpers. Event and contact sync follow Graph's delta-query protocol: the
 * caller hands back the nextLink or deltaLink from the previous response, and passing neither
 * starts a fresh sync. Graph error bodies are read by HandleProviderResponseErrorContent, an
 * override of the base's error hook.
 */
using XCalendarApp.ProviderBase.Json;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using BraneLin.Apps.Common.Net.WebRequests;
using Newtonsoft.Json;
using XCalendarApp.Common.Json;
using XCalendarApp.ProviderBase.Exceptions;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Extensions;
using System.Net;
using XCalendarApp.Model.Data;
using BraneLin.Apps.Common.Net.Exceptions;
using ProviderTypes = XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftGraphProvider;

public class MicrosoftGraphApi : OAuthJsonApiBase
{
    /// <summary>
    /// Graph v1.0 root; every path built below is relative to it and begins with a slash.
    /// </summary>
    protected override string BaseApiUrl => "https://graph.microsoft.com/v1.0";

    public MicrosoftGraphApi(IContextAccessor<ICancellationContext> cancellationContextAccessor, ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest, ScopedWebRequest scopedWebRequest) : base(cancellationContextAccessor, scopedOAuthJsonWebRequest, scopedWebRequest)
    {
    }

    public async Task<User> GetCurrentUser()
    {
        return await GetData<User>("/me");
    }

    public async Task<List<Calendar>> GetCalendars()
    {
        // Only one page is requested: $top caps the result at 100 calendars, and $select trims
        // each one to four properties.
        int maxCalendars = 100;
        string query = $"/me/calendars?$top={maxCalendars}&$select=id,name,changeKey,canEdit";

        var response = await RequestMicrosoftData<CalendarsResponse>(query);
        return response.value;
    }

    /// <summary>
    /// Returns one page of a calendarView delta query. A non-null nextLink wins, then deltaLink,
    /// and only when both are null does a new sync over the date window start. Under the delta
    /// protocol the caller follows nextLinks until a page carries a deltaLink, then keeps that link
    /// for the next round.
    /// </summary>
    public async Task<SyncEventsResponse> SyncEvents(string calendarId, int maxResults, DateTime syncStartDateTime, DateTime syncEndDateTime, string deltaLink, string nextLink)
    {
        var requestheaders = new Dictionary<string, string>();
        // With maxResults 50 the header reads "odata.maxpagesize=50,
        // outlook.body-content-type=text", so Graph returns pages of at most 50 events with
        // plain-text bodies; the header is also sent with the follow-up links.
        requestheaders.Add("Prefer", $"odata.maxpagesize={maxResults}, outlook.body-content-type=text");

        if (nextLink != null)
        {
            //Load the next page
            return await ExecuteGetLink<SyncEventsResponse>(nextLink, requestheaders);
        }

        // A deltaLink returns only the changes since the sync that produced it, and its URL
        // already holds the window and select list, so neither is rebuilt.
        if (deltaLink != null)
        {
            //Delta synchronization, skipping the query
            return await ExecuteGetLink<SyncEventsResponse>(deltaLink, requestheaders);
        }

        //Initial synchronization
        var start = syncStartDateTime.ToRfc3339String();
        var end = syncEndDateTime.ToRfc3339String();
        // Both bounds are RFC 3339 strings; the initial calendarView delta request needs both
        // startDateTime and endDateTime.
        string query = $"/me/calendars/{calendarId}/calendarview/delta?startDateTime={start}&endDateTime={end}";

        // The $select list carries into the nextLink and deltaLink that Graph returns, so later
        // pages keep the same properties.
        var select = "&$select=id,changeKey,categories,createdDateTime,lastModifiedDateTime,subject,bodyPreview,body,importance,start,end," +
                     "reminderMinutesBeforeStart,isReminderOn,location,responseStatus,showAs,isAllDay,isCancelled,isOrganizer,responseRequested,type," +
                     "seriesMasterId,attendees,recurrence,originalEndTimeZone,originalStartTimeZone,originalStart,organizer,iCalUId,webLink,onlineMeeting";
        query += select;

        return await RequestMicrosoftData<SyncEventsResponse>(query, requestheaders);
    }

    public async Task<Event> GetEvent(string eventId)
    {
        // The id is URL-encoded so that characters reserved in a URL path cannot break the request
        // path.
        string query = "/me/events/" + WebUtility.UrlEncode(eventId);
        var requestheaders = new Dictionary<string, string>();
        return await RequestMicrosoftData<Event>(query, requestheaders);
    }

    public async Task RespondToEvent(string eventId, RsvpType rsvpType, bool sendResponse)
    {
        string endpoint = "";
        // Maps the RSVP choice to a Graph action segment; any other value returns without sending
        // a request.
        switch (rsvpType)
        {
            case RsvpType.Accept:
                endpoint = "accept";
                break;
            case RsvpType.Tentative:
                endpoint = "tentativelyaccept";
                break;
            case RsvpType.Decline:
                endpoint = "decline";
                break;
            default:
                return;
        }
        string url = "/me/events/" + WebUtility.UrlEncode(eventId) + "/" + endpoint;
        // The body carries only the SendResponse flag, which tells Graph whether to send the reply
        // to the organizer.
        var request = new ResponseToEvent { SendResponse = sendResponse };

        await PostData<object, ResponseToEvent>(url, request);
    }

    public async Task<Event> AddEvent(string calendarId, Event newEvent)
    {
        var query = "/me/calendars/" + WebUtility.UrlEncode(calendarId) + "/events";
        return await PostData<Event, Event>(query, newEvent);
    }

    public async Task<Event> PatchEvent(ProviderTypes.PatchEvent patchEvent)
    {
        // The event is addressed by the id held in the patch object itself.
        string query = "/me/events/" + WebUtility.UrlEncode(patchEvent.Id);

        return await PatchData<Event, ProviderTypes.PatchEvent>(query, patchEvent);
    }

    public async Task<object> DeleteEvent(string eventId)
    {
        string query = "/me/events/" + WebUtility.UrlEncode(eventId);
        return await DeleteData(query);
    }

    public async Task<List<Subscription>> ListSubscriptions()
    {
        string query = "/subscriptions";
        var result = await RequestMicrosoftData<SubscriptionListResponse>(query);
        return result.Value;
    }

    public async Task<SubscriptionResponse> CreateSubscription(CreateSubscriptionRequest request)
    {
        string query = $"/subscriptions";
        var result = await PostData<SubscriptionResponse, CreateSubscriptionRequest>(query, request);
        return result;
    }

    public async Task<SubscriptionResponse> UpdateSubscription(UpdateSubscriptionRequest request, string providerSubscriptionID)
    {
        string query = $"/subscriptions/{providerSubscriptionID}";
        var result = await PatchData<SubscriptionResponse, UpdateSubscriptionRequest>(query, request);
        return result;
    }

    public async Task DeleteSubscription(string providerSubscriptionID)
    {
        string query = $"/subscriptions/{providerSubscriptionID}";
        await DeleteData(query);
    }

    /// <summary>
    /// Makes the same three-way choice as SyncEvents: nextLink first, then deltaLink, then a fresh
    /// /me/contacts/delta query. The page size goes in the Prefer header.
    /// </summary>
    public async Task<SyncContactsResponse> SyncContacts(int maxResults, string deltaLink, string nextLink)
    {
        var requestHeaders = new Dictionary<string, string>();
        requestHeaders.Add("Prefer", $"odata.maxpagesize={maxResults}");

        if (nextLink != null)
        {
            //Load the next page
            return await ExecuteGetLink<SyncContactsResponse>(nextLink, requestHeaders);
        }
        if (deltaLink != null)
        {
            //Delta synchronization
            return await ExecuteGetLink<SyncContactsResponse>(deltaLink, requestHeaders);
        }

        //Initial synchronization
        string query = "/me/contacts/delta?$select=EmailAddresses,DisplayName,Birthday,LastModifiedDateTime";
        return await RequestMicrosoftData<SyncContactsResponse>(query, requestHeaders);
    }

    /// <summary>
    /// GET for a path relative to BaseApiUrl, with optional extra request headers, forwarded
    /// unchanged to GetData.
    /// </summary>
    protected async Task<T> RequestMicrosoftData<T>(string param, Dictionary<string, string>? requestHeaders = null) where T : new()
    {
        //Microsoft specific execution in case a specific handling is required.
        return await GetData<T>(param, requestHeaders);
    }

    /// <summary>
    /// Decodes Graph's error envelope, an "error" object holding "code" and "message", from the
    /// failed response body. Two groups of codes raise typed account exceptions, any other code
    /// becomes a "message (code)" string, and a body without an error object yields null.
    /// </summary>
    protected override string? HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string? requestData)
    {
        try
        {
            var errorResponse = JsonUtility.DecodeJson<MicrosoftErrorResponse>(httpException.ResponseContent);
            if (errorResponse != null && errorResponse.error != null)
            {
                // These codes mean the mailbox cannot be reached through the REST API, so they
                // raise a dedicated exception instead of a message. When Graph sends no message,
                // the code is used as the text.
                if (errorResponse.error.code == "MailboxNotEnabledForRESTAPI" ||
                    errorResponse.error.code == "MailboxNotSupportedForRESTAPI")
                {
                    //User's mailbox is not yet on the v2 infrastructure
                    throw new AccountNotYetMigratedException(errorResponse.error.message ?? errorResponse.error.code);
                }

                // Raised as its own exception type so callers can tell it apart from ordinary
                // request errors.
                if (errorResponse.error.code == "ErrorAccountSuspend" ||
                    errorResponse.error.code == "ErrorMessageSubmissionBlocked")
                {
                    //User exceeded their mail-sending limit
                    throw new AccountMailBlockedException(errorResponse.error.message ?? errorResponse.error.code);
                }

                // For example, code ErrorItemNotFound with message "Not found." gives "Not found.
                // (ErrorItemNotFound)"; a null message leaves only " (ErrorItemNotFound)".
                return errorResponse.error.message + " (" + errorResponse.error.code + ")";
            }
        }
        catch (AccountNotYetMigratedException)
        {
            throw;
        }
        // Reached when the body decodes to null or holds no error object.
        return null;
    }
}
