/*
 * Wraps the Google Calendar v3 and People REST endpoints as typed async calls on top of
 * OAuthJsonApiBase. Each method builds a relative endpoint, URL-encoding calendar ids, event ids
 * and tokens, and hands it to the base class's GetData, PostData, PatchData or DeleteData helpers.
 * Calendar calls go to BaseApiUrl, while the user-info and contacts calls pass their own base URL.
 * When a request fails, the base class calls HandleProviderResponseErrorContent, which turns
 * Google's JSON error body into either a specific subscription exception or a readable message.
 */
namespace XCalendarApp.GoogleProvider {
  using System;
  using System.Collections.Generic;
  using System.Linq;
  using System.Net;
  using System.Threading.Tasks;

  using XCalendarApp.Common.Json;
  using XCalendarApp.Common.Timezones.DateTimes;
  using XCalendarApp.GoogleProvider.ProviderTypes;
  using XCalendarApp.ProviderBase;
  using XCalendarApp.ProviderBase.Exceptions;
  using System.Globalization;
  using XCalendarApp.ProviderBase.Json;
  using BraneLin.Apps.Common.Scopes.ContextAccessor;
  using BraneLin.Apps.Common.Scopes.Contexts;
  using BraneLin.Apps.Common.Net.WebRequests;
  using BraneLin.Apps.Common.Net.Exceptions;
  using BraneLin.Apps.Common.Net.Types;
  using BraneLin.Apps.Common.Extensions;
  using Calendar = XCalendarApp.GoogleProvider.ProviderTypes.Calendar;

  public class GoogleApi : OAuthJsonApiBase {
    /// <summary>
    /// Root that every endpoint without an explicit base URL is appended to, via RequestGoogleData
    /// and the Post, Patch and Delete helpers.
    /// </summary>
    protected override string BaseApiUrl => "https://www.googleapis.com/calendar/v3";


    public GoogleApi(IContextAccessor<ICancellationContext> cancellationContextAccessor, ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest, ScopedWebRequest scopedWebRequest) : base(cancellationContextAccessor, scopedOAuthJsonWebRequest, scopedWebRequest) {
    }

    public async Task<User?> GetCurrentUser() {
      // User info lives under the OAuth2 service rather than the calendar API, so this call passes
      // its own base URL to GetData.
      var baseUrl = "https://www.googleapis.com/oauth2/v1";
      var apiEndpoint = "/userinfo";
      return await GetData<User>(baseUrl, apiEndpoint);
    }

    // Calendars

    public async Task<List<Calendar>> GetCalendars() {
      var apiEndpoint = "/users/me/calendarList";
      // Only the items list is returned; the response kind and etag are dropped.
      var result = await RequestGoogleData<CalendarsResponse>(apiEndpoint);
      return result.items;
    }

    public async Task<Calendar> InserCalendar(Calendar calendar) {
      var apiEndpoint = $"/users/me/calendarList";
      return await PostData<Calendar, Calendar>(apiEndpoint, calendar);
    }

    // Events

    public async Task<EventsResponse> GetEvents(string calendarId, int maxResults, DateTime? timeMin, string syncToken, string pageToken) {
      // showDeleted=true makes cancelled events come back too, so incremental sync can see
      // removals through Event.isDeleted. timeZone=UTC asks for times in UTC, and only "default"
      // event types are requested.
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events?maxAttendees=20&maxResults={maxResults}&eventTypes={"default"}&showDeleted=true&showHiddenInvitations=true&timeZone=UTC";
      // timeMin is added only when a lower bound is given; without it the listing is not limited
      // by start time.
      if (timeMin is {} ) {
        apiEndpoint += $"&timeMin={timeMin.Value.ToRfc3339String()}";
      }
      if (!string.IsNullOrEmpty(syncToken)) {
        // The sync token is URL encoded, like the ids in the path.
        apiEndpoint += $"&syncToken={WebUtility.UrlEncode(syncToken)}";
      }
      if (!string.IsNullOrEmpty(pageToken)) {
        apiEndpoint += $"&pageToken={WebUtility.UrlEncode(pageToken)}";
      }
      return await RequestGoogleData<EventsResponse>(apiEndpoint);
    }


    public async Task<Event?> GetEvent(string calendarId, string eventId) {
      var apiEndpoint = "";
      apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/{WebUtility.UrlEncode(eventId)}";
      return await RequestGoogleData<Event>(apiEndpoint);
    }

    public async Task<EventsResponse> GetEventInstance(string calendarId, string eventId, TZDateTime originalStartDateTime) {
      string originalStart;
      // A TimeZoneId of 0 marks an all-day value, which the API identifies by date alone; a timed
      // value is converted to UTC and formatted with EventDateTime.DefaultDateTimeFormat, so both
      // sides use the same text form.
      if (originalStartDateTime.TimeZoneId == 0) {//all day event
        originalStart = originalStartDateTime.UnspecifiedDateTime.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture);
      } else {
        originalStart = originalStartDateTime.ToUtcDateTime().ToString(EventDateTime.DefaultDateTimeFormat, CultureInfo.InvariantCulture);
      }
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/{WebUtility.UrlEncode(eventId)}/instances?originalStart={WebUtility.UrlEncode(originalStart)}";
      return await RequestGoogleData<EventsResponse>(apiEndpoint);
    }

    public async Task<EventsResponse> GetEventInstancesAllDay(string calendarId, string eventId, TZDateTime originalStartDateTime) {
      // Builds a 48-hour window from midnight UTC of the previous day to midnight UTC of the next
      // day around the original start, so the all-day instance is found by range rather than by an
      // exact originalStart match.
      var tzdtMinus = originalStartDateTime.AddDays(-1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "T00:00:00Z";
      var tzdtPlus = originalStartDateTime.AddDays(+1).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) + "T00:00:00Z";

      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/{WebUtility.UrlEncode(eventId)}/instances?timeMin={tzdtMinus}&timeMax={tzdtPlus}";

      return await RequestGoogleData<EventsResponse>(apiEndpoint);
    }

    public async Task<Event> AddEvent(string calendarId, Event newEvent) {
      // sendNotifications=true here and in the patch and delete calls makes Google notify
      // attendees of the change.
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events?sendNotifications=true";
      return await PostData<Event, Event>(apiEndpoint, newEvent);
    }

    public async Task<Event> PatchEvent(string calendarId, PatchEvent patchEvent) {
      // The target event is taken from patchEvent.id, so the patch object must carry the id of the
      // event it changes.
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/{WebUtility.UrlEncode(patchEvent.id)}?sendNotifications=true";
      return await PatchData<Event, PatchEvent>(apiEndpoint, patchEvent);
    }

    public async Task DeleteEvent(string calendarId, string eventId) {
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/{WebUtility.UrlEncode(eventId)}?sendNotifications=true";
      // A 410 or 404 is swallowed, so deleting an event that cannot be deleted or is already gone
      // counts as success to callers; every other failure is rethrown unchanged.
      try {
        await DeleteData(apiEndpoint);
      } catch (AccountRequestException ex) {
        // 410: Can not delete instances of recurring event in past.
        // 404: Event not found. According to Google this can happen atm (2019-03-08) in case of recurring events: https://issuetracker.google.com/issues/36759867#comment17 BUG-3229
        if (!ex.HasHttpStatusCode(HttpStatusCode.Gone) && !ex.HasHttpStatusCode(HttpStatusCode.NotFound)) {
          throw;
        }
      }
    }

    //Watch for changes
    //https://developers.google.com/calendar/v3/push
    //https://developers.google.com/calendar/v3/reference/events/watch
    //https://developers.google.com/calendar/v3/reference/Watch
    public async Task<WatchResponse?> WatchCalendar(string calendarId, Watch watch) {
      // Registers a push channel for the calendar's events. A duplicate channel id or an
      // unsupported calendar reaches the caller as the specific exceptions raised in
      // HandleProviderResponseErrorContent.
      var apiEndpoint = $"/calendars/{WebUtility.UrlEncode(calendarId)}/events/watch?eventTypes={"default"}";
      return await PostData<WatchResponse, Watch>(apiEndpoint, watch);
    }

    public async Task StopChannel(Stop stop) {
      var apiEndpoint = $"/channels/stop";
      // The response body is not needed, so it is read as object and discarded.
      await PostData<object, Stop>(apiEndpoint, stop);
    }


    //Contacts
    public async Task<ConnectionsResponse> GetContacts(int pageSize, string syncToken, string pageToken) {
      // Contacts come from the People API, so this call uses its own base URL; the %2C in
      // personFields is an encoded comma separating the requested fields.
      var baseUrl = "https://content-people.googleapis.com/v1/people/me";
      var apiEndpoint = $"/connections?sources=READ_SOURCE_TYPE_CONTACT" +
                              $"&pageSize={pageSize}" +
                              $"&personFields=metadata%2Cnames%2Cbirthdays%2CemailAddresses";
      // With no sync token the request asks for one, so the first full listing returns
      // nextSyncToken for later incremental calls; a stored token switches the request to changes
      // only.
      if (!string.IsNullOrEmpty(syncToken)) {
        apiEndpoint += $"&syncToken={WebUtility.UrlEncode(syncToken)}";
      } else {
        apiEndpoint += "&requestSyncToken=true";
      }
      if (!string.IsNullOrEmpty(pageToken)) {
        apiEndpoint += $"&pageToken={WebUtility.UrlEncode(pageToken)}";
      }

      return await GetData<ConnectionsResponse>(baseUrl, apiEndpoint);
    }




    //Helper
    protected async Task<T?> RequestGoogleData<T>(string param) where T : new() {
      // Thin wrapper that sends a GET to BaseApiUrl plus the endpoint and deserializes into T,
      // which may come back null.
      return await GetData<T>(param);
    }

    /// <summary>
    /// Reads Google's JSON error body. Example: message "Not Found" with code 404 yields "Not Found
    /// (404)". Two error reasons, matched case-insensitively, are raised as subscription exceptions
    /// instead. Null is returned when the body has no error object or cannot be parsed.
    /// </summary>
    protected override string? HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string requestData) {
      try {
        var settings = JsonUtility.DecodeJson<GoogleErrorResponse>(httpException.ResponseContent);
        if (settings?.error != null) {
          var errors = settings.error.errors;
          if (errors != null) {
            if (errors.Any(e => string.Equals(e.reason, "channelIdNotUnique", StringComparison.CurrentCultureIgnoreCase))) {
              throw new AccountSubscriptionAlreadyExistsException("Google channel already exists");
            }

            if (errors.Any(e => string.Equals(e.reason, "pushNotSupportedForRequestedResource", StringComparison.CurrentCultureIgnoreCase))) {
              throw new AccountSubscriptionNotSupportedException("Google Push notifications are not supported by this resource.");
            }

          }
          return $"{settings.error.message} ({settings.error.code})";
        }
      } catch (AccountSubscriptionAlreadyExistsException) {
        throw;
      } catch (AccountSubscriptionNotSupportedException) {
        throw;
      } catch {
        // ignored
      }

      return null;
    }
  }
}
