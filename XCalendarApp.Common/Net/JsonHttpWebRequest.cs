/*
 * Convenience wrappers over CalendarHttpClient that send a request with the given content type, an
 * optional bearer token and extra headers, and return only the response body; response headers are
 * dropped, and exceptions from ExecuteRequest pass through unchanged.
 */
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Net
{
    public class JsonHttpWebRequest
    {
        public static async Task<string> Execute(CancellationToken cancellationToken, XHttpClientRequirements httpClientRequirements, string url, string authorizationHeaderToken, HttpMethod httpMethod, string contentType, string requestData, Dictionary<string, string> requestHeaders)
        {
            var httpClient = new CalendarHttpClient(httpClientRequirements, contentType)
            {
                AuthorizationHeaderToken = authorizationHeaderToken,
                RequestHeaders = requestHeaders
            };
            return (await httpClient.ExecuteRequest(cancellationToken, url, httpMethod, requestData)).ResponseContent;
        }

        public static async Task<string> Execute(CancellationToken cancellationToken, XHttpClientRequirements httpClientRequirements, string url, HttpMethod httpMethod, string contentType, string requestData)
        {
            // Sends no Authorization header and no extra request headers.
            return await Execute(cancellationToken, httpClientRequirements, url, null, httpMethod, contentType, requestData, null);
        }
    }
}
