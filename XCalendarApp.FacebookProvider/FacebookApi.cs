/*
 * Calls the Facebook Graph API through the OAuth JSON base class, sending request paths relative
 * to BaseApiUrl. GetCurrentUser reads the signed-in user's id and email. GetEvents fetches every
 * event for one RSVP status within a time window, follows the response's paging links until none
 * remain, and then stamps each event with that status. When a request fails,
 * HandleProviderResponseErrorContent decodes Facebook's error body and either raises an account
 * authorization exception or returns a readable error message.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using PrideTia.Apps.Model.Exceptions;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Json;
using XCalendarApp.FacebookProvider.ProviderTypes;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Json;
using BraneLin.Apps.Common.Scopes.Contexts;
using BraneLin.Apps.Common.Scopes;
using BraneLin.Apps.Common.Scopes.ContextAccessor;

namespace XCalendarApp.FacebookProvider
{
	public class FacebookApi : OAuthJsonApiBase
	{
		protected override string BaseApiUrl { get { return "https://graph.facebook.com/v6.0"; } }

		public FacebookApi(
			IContextAccessor<ICancellationContext> cancellationContextAccessor,
			ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest,
			ScopedWebRequest scopedWebRequest
			) 
			: base(cancellationContextAccessor, scopedOAuthJsonWebRequest, scopedWebRequest)
		{
			// Set once in the constructor, so every request made through this instance uses the
			// base class's query-string token mode.
			UseQueryStringAuthorizationToken = true;
		}

		public async Task<User> GetCurrentUser()
		{
			const string me_field_param = "/me?fields=email";
			return await GetFacebookData<User>(me_field_param);
		}

		public async Task<List<Event>> GetEvents(DateTime maxHistory, RSVPstatus rsvpStatus)
		{
			var eventList = new List<Event>();

			// The window runs from maxHistory to two years after the current UTC time.
			var since = maxHistory.ToUnixTimestamp();
			var until = DateTime.UtcNow.AddYears(2).ToUnixTimestamp();
			const int limit = 100;

			// The enum value formats as its member name, so RSVPstatus.not_replied produces the
			// path "/me/events/not_replied?fields=...".
			string param = string.Format("/me/events/{0}?fields=id,name,start_time,end_time,timezone,place,updated_time,event_times&since={1}&until={2}&limit={3}", rsvpStatus, since, until, limit);
			EventsResponse eventsResponse = await GetFacebookData<EventsResponse>(param);
			eventList.AddRange(eventsResponse.data);

			int loopCount = 0;
			// Each response's paging.next link is passed unchanged to GetDataRaw, and the loop
			// stops once a response has no next link.
			while (eventsResponse.paging != null && eventsResponse.paging.next != null)
			{
				string paging = eventsResponse.paging.next;
				eventsResponse = await GetNext<EventsResponse>(paging);
				eventList.AddRange(eventsResponse.data);

				// The check runs before the increment, so the exception fires on the 102nd
				// follow-up page; the limit value in its message is the page size, not this cap.
				if (loopCount > 100)
				{
					// Make sure not hang
					throw new Exception(string.Format("Infinite loop, count={0}, limit={1}", loopCount, limit));
				}

				loopCount++;
			}

			// Facebook does not return a status per event on this request, so the status used in
			// the request URL is copied onto each event.
			foreach (var item in eventList)
			{
				item.RsvpStatus = rsvpStatus;
			}

			return eventList;
		}

		protected async Task<T> GetFacebookData<T>(string param) where T : new()
		{
			return await GetData<T>(param, null);
		}

		protected async Task<T> GetNext<T>(string url) where T : new()
		{
			return await GetDataRaw<T>(url);
		}

		protected override string HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string requestData)
		{
			try
			{
				FacebookErrorResponse error = JsonUtility.DecodeJson<FacebookErrorResponse>(httpException.ResponseContent);

				if (error != null)
				{
					FacebookError data = error.error;

					if (data != null)
					{
						// Codes 190 and 102, and codes 201 through 298, are treated as lost
						// authorization and end in AccountAuthorizationException.
						if (data.code == 190 || data.code == 102 || (data.code > 200 && data.code < 299))
						{
							// access token is expired or user have not authorized the application it's 100 % correct to log out the user.
							throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, data.message, httpException);
						}
						else
						{
							// For example, code 100 with message "Bad", type "OAuthException" and
							// no subcode gives "Bad (100, OAuthException, )".
							return string.Format("{0} ({1}, {2}, {3})", data.message ?? "No FB error", data.code, data.type ?? "", data.error_subcode);
						}
					}
				}
			}
			catch (AccountAuthorizationException) { throw; }
			catch { }

			// Null is returned when the body does not decode or has no error object; any exception
			// other than the authorization one is swallowed.
			return null;
		}
	}
}
