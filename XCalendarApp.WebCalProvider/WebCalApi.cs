/*
 * Downloads a webcal feed and parses it into a single calendar. GetWebCalendarData takes the
 * address from the scope's WebCalApiContext, and Get returns the response text from a static cache
 * shared by all instances or fetches it and stores it. HandleExecuteRequestException turns
 * failures other than cancellation into account exceptions. ClearCache empties the cache so the
 * next call downloads again.
 */
using CalDav.iCalendar;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using PrideTia.Apps.Model.Exceptions;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.ICal;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.WebCalProvider
{
    public class WebCalApi
    {

        // Save the cached data so that it is not re-downloaded each time in one session
        private static Dictionary<string, string> Cache = new Dictionary<string, string>();

        private readonly ICancellationContext _cancellationContext;
        private readonly WebCalApiContext _webCalApiContext;
        private readonly ScopedWebRequest _scopedWebRequest;

        /// <summary>
        /// Context values are read once here, so the scope's WebCalApiContext must be set before
        /// this object is resolved.
        /// </summary>
        public WebCalApi(IContextAccessor<ICancellationContext> cancellationContextAccessor, IContextAccessor<WebCalApiContext> webCalApiContext, ScopedWebRequest scopedWebRequest)
        {
            _cancellationContext = cancellationContextAccessor.Value;
            _webCalApiContext = webCalApiContext.Value;
            _scopedWebRequest = scopedWebRequest;
        }

        /// <summary>
        /// The feed must hold exactly dallalin; none or several makes Single throw.
        /// </summary>
        public async Task<Calendar> GetWebCalendarData()
        {
            string response = await Get(_cancellationContext.CancellationToken, _webCalApiContext.ServerUrl);

            // Leading and trailing whitespace is removed before parsing; the cached text itself
            // stays untrimmed.
            response = response.Trim();

            return new iCalendarParser().Parse(response).Single();
        }

        async Task<string> Get(CancellationToken cancellationToken, string url)
        {
            var httpMethod = HttpMethod.Get;

            string responseStr = null;

            try
            {
                // Lookup and save in the cache
                var cacheKey = url;

                // The cache key is the full address, so the same feed requested within one sync is
                // downloaded only once; a hit returns before any request is made.
                lock (Cache)
                {
                    if (Cache.ContainsKey(cacheKey))
                    {
                        return Cache[cacheKey];
                    }
                }

                // No body, credentials or extra headers are sent; redirects are followed,
                // compression is turned off, and the body is decoded as UTF-8.
                responseStr = await _scopedWebRequest.Execute(
                    cancellationToken, 
                    XHttpClientRequirements.Default, 
                    url, 
                    httpMethod, 
                    body: null /*body*/, 
                    bodyMediaType: null /*bodyMediaType*/,
                    acceptedMediaTypes: null /*acceptedMediaTypes*/,
                    headers: null /*headers*/, 
                    credential: null /*credential*/, 
                    followRedirectsAutomatically: true /*followRedirectsAutomatically*/, 
                    disableCompression: true /*disableCompression*/,
                    System.Text.Encoding.UTF8);

                lock (Cache)
                {
                    Cache.Add(cacheKey, responseStr);
                }

                return responseStr;
            }
            catch (OperationCanceledException)
            {
                // Cancellation passes through unchanged instead of being wrapped as a request
                // failure.
                throw;
            }
            catch (Exception ex)
            {
                HandleExecuteRequestException(httpMethod, url, responseStr, ex);
                throw;
            }
        }


        /// <summary>
        /// Always throws. A 401 status becomes an authorization error, any other HTTP failure
        /// becomes a request error carrying the server's response body, and other exceptions carry
        /// the response text passed in.
        /// </summary>
        private void HandleExecuteRequestException(HttpMethod httpMethod, string url, string responseStr, Exception ex)
        {
            if (ex is HttpException httpEx)
            {
                if (httpEx.HasHttpStatusCode(HttpStatusCode.Unauthorized))
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, httpEx.ReasonPhrase ?? "Unauthorized (no reason given)", ex);
                responseStr = httpEx.ResponseContent;
            }

            throw new AccountRequestException(ex.Message, httpMethod.ToString(), url, null, responseStr, ex);
        }

        public static void ClearCache()
        {
            lock (Cache)
            {
                Cache.Clear();
            }
        }
    }
}
