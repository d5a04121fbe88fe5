/*
 * Sends one DAV request through CalendarHttpClient and returns the result as an XHttpWebResponse,
 * or throws an account exception. Both public overloads go through the private overload with a
 * limit of 5 redirects and authorization on. The private overload builds per-call headers and
 * follows 301 and 302 responses itself by calling itself with one fewer redirect left. A 401
 * response becomes AccountAuthorizationException, and every other failure becomes
 * DavAccountRequestException.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Dav.Client.Common;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Net;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.CalDavProvider
{
    public class DavHttpWebRequest : IXHttpWebRequest
    {
        public CancellationToken CancelToken { get; set; }

        public string Authorization { get; set; }
        
        public async Task<XHttpWebResponse> Request(Uri url, string method, string contentType, string requestContent)
        {
            // With 5 redirects allowed, a redirect chain can make up to six requests before the
            // last redirect is reported as an error.
            return await Request(url, method, contentType, requestContent, 5);
        }

        public async Task<XHttpWebResponse> Request(Uri url, string httpMethod, string contentType, string requestContent, int maxRedirects)
        {
            return await Request(url, httpMethod, contentType, requestContent, maxRedirects, true);
        }

        private async Task<XHttpWebResponse> Request(Uri url, string httpMethod, string contentType, string requestContent, int maxRedirects, bool includeAuthorization)
        {
            // Works on a copy so the Authorization change for this call never alters the shared
            // RequestHeaders dictionary. When Authorization is null, any Authorization entry
            // already in RequestHeaders is sent unchanged.
            var headers = new Dictionary<string, string>(RequestHeaders);
            if (includeAuthorization)
            {
                if (Authorization != null)
                {
                    headers["Authorization"] = Authorization;
                }
            }
            else
            {
                headers.Remove("Authorization");
            }

            // Auto-redirect is off so redirects reach the catch block below, where the
            // Authorization header can be withheld from another origin; the header travels in
            // RequestHeaders, not AuthorizationHeaderToken.
            var httpClient = new CalendarHttpClient(XHttpClientRequirements.Compatibility, contentType, null)
            {
                AddUserAgentHeader = true,
                AuthorizationHeaderToken = null,
                RequestHeaders = headers,
                ResponseEncoding = Encoding.UTF8,
                AllowAutoRedirect = false
            };

            try
            {
                var result = await httpClient.ExecuteRequest(CancelToken, url.ToString(), httpMethod, requestContent);
                return new XHttpWebResponse(result.ResponseContent, new HeaderCollection(result.ResponseHeaders));
            }
            catch (Exception e)
            {
                string responseContent = null;
                if (e is HttpException httpException)
                {
                    if ((httpException.HasHttpStatusCode(HttpStatusCode.Found) || httpException.HasHttpStatusCode(HttpStatusCode.Moved)) 
                        && httpException.Location != null && maxRedirects > 0)
                    {
                        var target = new Uri(url, httpException.Location);
                        var sameOrigin = Uri.Compare(url, target, UriComponents.SchemeAndServer, UriFormat.Unescaped,
                            StringComparison.OrdinalIgnoreCase) == 0;
                        return await Request(target, httpMethod, contentType, requestContent, maxRedirects - 1,
                            includeAuthorization && sameOrigin);
                    }

                    if (httpException.HasHttpStatusCode(HttpStatusCode.Unauthorized))
                    {
                        // Digest is detected only when there is exactly one WWW-Authenticate value
                        // and its first space-separated word is digest, in any letter case.
                        if (httpException.WwwAuthenticate?.Length == 1 && httpException.WwwAuthenticate[0] != null 
                            && httpException.WwwAuthenticate[0].Split(' ')[0].ToLower() == "digest")
                        {
                            throw new AccountAuthorizationException(AccountAuthorizationErrorCode.DigestNotSupported, 
                                "Digest authentication not supported, please try to enable Basic authentication on your server.");
                        }

                        throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown,
                            "Not authorized");
                    }

                    responseContent = httpException.ResponseContent;
                }

                // For a failure that is not an HttpException, the message ends with NO RESPONSE
                // and the status code is null.
                throw new DavAccountRequestException(e.Message + " : " + (responseContent ?? "NO RESPONSE"),
                    httpMethod, url.ToString(), requestContent, responseContent, e, (e as HttpException)?.StatusCode);
            }
        }

        public Dictionary<string, string> RequestHeaders { get; } = new Dictionary<string, string>();
    }
}
