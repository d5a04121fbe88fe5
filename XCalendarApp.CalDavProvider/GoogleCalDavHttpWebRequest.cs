/*
 * Sends CalDAV requests for a Google account with the current OAuth2 access token and recovers
 * once from a rejected token. When a request fails with 401 and a refresh is still allowed,
 * OAuth2Google refreshes the token. The same request is then repeated with refreshAllowed false,
 * so a second 401 is reported instead of looping. Every other request failure becomes
 * AccountRequestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using Dav.Client.Common;
using XCalendarApp.CalDavProvider.Google;
using XCalendarApp.Common.Net;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.CalDavProvider
{
    public class GoogleCalDavHttpWebRequest : IXHttpWebRequest
    {
        private readonly OAuth2Google oAuth2Google;

        public Dictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
        public CancellationToken CancellationToken { get; set; }

        public GoogleCalDavHttpWebRequest(OAuth2Google oAuth2Google)
        {
            this.oAuth2Google = oAuth2Google;
        }

        public Task<XHttpWebResponse> Request(Uri url, string method, string contentType, string requestContent)
        {
            return ExecuteRequest(url, method, contentType, requestContent, true);
        }

        public async Task<XHttpWebResponse> ExecuteRequest(Uri url, string httpMethod, string contentType, string requestContent, bool refreshAllowed)
        {
            // The token is read on each call, so the retry after a refresh sends the new one.
            // Redirects are followed by the client itself here.
            var httpClient = new CalendarHttpClient(XHttpClientRequirements.Native, contentType, null)
            {
                AddUserAgentHeader = true,
                AuthorizationHeaderToken = oAuth2Google.GetAccessTokenString(),
                RequestHeaders = RequestHeaders,
                AllowAutoRedirect = true
            };

            try
            {
                var result = await httpClient.ExecuteRequest(CancellationToken, url.ToString(), httpMethod, requestContent);
                return new XHttpWebResponse(result.ResponseContent, new HeaderCollection(result.ResponseHeaders));
            }
            catch (Exception e)
            {
                string responseContent = null;
                if (e is HttpException httpException)
                {
                    responseContent = httpException.ResponseContent;
                }

                // Execution falls through to the refresh below only for a 401 on an attempt where
                // a refresh is still allowed.
                if (!refreshAllowed || (e as HttpException)?.HasHttpStatusCode(HttpStatusCode.Unauthorized) != true)
                {
                    throw new AccountRequestException(e.Message + " : " + (responseContent ?? "NO RESPONSE"),
                        httpMethod, url.ToString(), requestContent, responseContent, e);
                }
            }

            try
            {
                await oAuth2Google.RefreshAccessToken();
            }
            catch (OperationCanceledException)
            {
                // Cancellation during the refresh propagates unchanged instead of being reported
                // as an authorization failure.
                throw;
            }
            catch (Exception e)
            {
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.AuthorizationFailed, e.Message, e);
            }

            // This is the single retry: with refreshAllowed false, any failure throws from the
            // catch block above.
            return await ExecuteRequest(url, httpMethod, contentType, requestContent, false);
        }
    }
}
