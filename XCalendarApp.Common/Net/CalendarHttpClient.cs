/*
 * Sends one HTTP request per call and returns the body text together with all response headers.
 * Each call builds a fresh HttpClient around a handler from IXHttpClientHandlerFactory, configured
 * from the instance properties, adds default and optional headers, enforces the HttpsOnly setting,
 * then sends the request and reads the body. Failures other than cancellation are rethrown as
 * HttpException, carrying the request and, when a response arrived, its status, headers and body.
 * Because the body is read before the status check, error bodies are kept.
 */
using NeoSmart.Unicode;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Settings;
using CalendarWebResponse = BraneLin.Apps.Common.Net.HttpClients.OneWebResponse;

namespace XCalendarApp.Common.Net
{
    public class CalendarHttpClient
    {
        /// <summary>
        /// Gets or sets value indicating whether to add default User-Agent header.
        /// </summary>
        public bool AddUserAgentHeader { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether auto redirect should be allowed
        /// </summary>
        public bool AllowAutoRedirect { get; set; }

        /// <summary>
        /// Gets or sets the media type (f.eks text/html, text/xml)
        /// </summary>
        public string MediaType { get; set; }

        /// <summary>
        /// Gets or sets server credential
        /// </summary>
        public HttpCredential ServerCredential { get; set; }

        /// <summary>
        /// Gets or sets authorization header token
        /// </summary>
        public string AuthorizationHeaderToken { get; set; }

        /// <summary>
        /// Gets or sets the response encoding. Set to UTF8 if the content uses encoded unicode with higher byte-values
        /// </summary>
        public Encoding ResponseEncoding { get; set; }

        /// <summary>
        /// Gets or sets the http client requirements
        /// </summary>
        public XHttpClientRequirements HttpClientRequirements { get; set; }

        /// <summary>
        /// Gets or sets value indicating whether to ignore certificates with server errors (don't do this if the data being sent is any important info like passwords!)
        /// </summary>
        public bool IgnoreServerCertificateErrors { get; set; }

        /// <summary>
        /// Gets or sets optional request headers
        /// </summary>
        public Dictionary<string, string> RequestHeaders { get; set; }

        /// <summary>
        /// Defaults: no User-Agent and redirects followed; ResponseEncoding,
        /// AuthorizationHeaderToken and RequestHeaders stay null, which means they are not used.
        /// </summary>
        public CalendarHttpClient(XHttpClientRequirements httpClientRequirements, string mediaType, HttpCredential serverCredential = null, bool ignoreServerCertificateErrors = false)
        {
            HttpClientRequirements = httpClientRequirements;
            AddUserAgentHeader = false;
            AllowAutoRedirect = true;
            MediaType = mediaType;
            ServerCredential = serverCredential;
            IgnoreServerCertificateErrors = ignoreServerCertificateErrors;
        }

        public Task<CalendarWebResponse> ExecuteRequest(CancellationToken cancellationToken, string url, HttpMethod httpMethod, string requestContent, string soapAction = null)
        {
            // The method value is passed on by its ToString name, and the string overload
            // upper-cases it.
            return ExecuteRequest(cancellationToken, url, httpMethod.ToString(), requestContent, soapAction);
        }

        public async Task<CalendarWebResponse> ExecuteRequest(CancellationToken cancellationToken, string url, string httpMethod, string requestContent, string soapAction = null)
        {
            // Credentials, redirect and certificate behavior live in the handler, so they are
            // fixed for each call from the current property values; disposing the HttpClient at
            // the end of the using block also disposes this handler.
            var httpHandler = XDependencyService.Get<IXHttpClientHandlerFactory>().CreateHttpHandler(HttpClientRequirements, ServerCredential, AllowAutoRedirect, IgnoreServerCertificateErrors);
            using (var httpClient = new HttpClient(httpHandler))
            {
                if (AddUserAgentHeader)
                {
                    httpClient.DefaultRequestHeaders.UserAgent.TryParseAdd("curl/7.54");
                }

                string cultureName = CultureInfo.CurrentUICulture.Name;
                // Accept-Language comes from the UI culture name, e.g. de-DE, so servers can
                // answer in the app's language.
                httpClient.DefaultRequestHeaders.AcceptLanguage.TryParseAdd(cultureName);

                if (AuthorizationHeaderToken != null)
                {
                    string tokenString = $"Bearer {AuthorizationHeaderToken}";
                    httpClient.DefaultRequestHeaders.Add("Authorization", tokenString);
                }

                if (RequestHeaders != null)
                {
                    foreach (KeyValuePair<string, string> header in RequestHeaders)
                    {
                        // These are added as default request headers; HttpClient rejects content
                        // headers such as Content-Type here, so those must come through MediaType
                        // instead.
                        httpClient.DefaultRequestHeaders.Add(header.Key, header.Value);
                    }
                }
                Uri uri = new Uri(url);
                // This check runs before sending and outside the try below, so a non-https URL
                // fails with a plain Exception carrying the localized message, not an
                // HttpException; a malformed URL already fails in the Uri constructor.
                if (ApplicationSettings.Instance.HttpsOnly && !uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
                {
                    throw new Exception(Localizer.GetString("HttpsOnlyMessage"));
                }

                // Upper-casing lets callers pass "get" or a custom verb such as "propfind" and
                // send GET or PROPFIND.
                var httpRequestMessage = new HttpRequestMessage() { Method = new System.Net.Http.HttpMethod(httpMethod.ToUpper()), RequestUri = new Uri(url) };
                if (requestContent != null)
                {
                    // A null requestContent sends no body; an empty string still sends an empty
                    // UTF-8 body typed with MediaType.
                    httpRequestMessage.Content = new StringContent(requestContent, Encoding.UTF8, MediaType);
                }

                if (soapAction != null)
                {
                    httpRequestMessage.Headers.Add("SOAPAction", soapAction);
                }

                HttpResponseMessage response = null;
                string responseContent = null;
                try
                {
                    Logger.LogDebug(Module.Network, "ExecuteRequest: " + url + Environment.NewLine + requestContent);
                    response = await httpClient.SendAsync(httpRequestMessage, cancellationToken);
                    // Without ResponseEncoding, the charset from the response's Content-Type
                    // decides the decoding; with it, the raw bytes are decoded with that encoding
                    // whatever the server declares.
                    if (ResponseEncoding == null)
                    {
                        responseContent = await response.Content.ReadAsStringAsync();
                    }
                    else
                    {
                        var bytesContent = await response.Content.ReadAsByteArrayAsync();
                        responseContent = ResponseEncoding.GetString(bytesContent, 0, bytesContent.Length);
                    }
                    Logger.LogDebug(Module.Network, "ExecuteRequest: Response" + Environment.NewLine + responseContent);
                    // This runs after the body has been read and logged, so a failing status still
                    // leaves responseContent available for the HttpException below.
                    response.EnsureSuccessStatusCode();
                }
                catch (OperationCanceledException ex)
                {
                    // Cancellation, including HttpClient timeouts that surface as
                    // TaskCanceledException, is rethrown as OperationCanceledException and never
                    // wrapped in HttpException.
                    throw new OperationCanceledException("Cancel ExecuteRequest", ex);
                }
                catch (Exception ex)
                {
                    var httpException = new HttpException(ex.Message, ex)
                    {
                        RequestUrl = url,
                        RequestContent = requestContent,
                        HttpMethod = httpMethod,
                    };

                    // response is null when sending itself failed, e.g. with no connection, so
                    // only the request details are attached then.
                    if (response != null)
                    {
                        httpException.StatusCode = response.StatusCode;
                        httpException.ReasonPhrase = response.ReasonPhrase;
                        httpException.ResponseContent = responseContent;
                        // Location is captured for cases such as redirects that were not followed
                        // because AllowAutoRedirect is false.
                        if (response.Headers.TryGetValues("Location", out IEnumerable<string> locationValues))
                        {
                            httpException.Location = locationValues.FirstOrDefault();
                        }

                        if (response.Headers.WwwAuthenticate != null)
                        {
                            httpException.WwwAuthenticate = response.Headers.WwwAuthenticate.Select(h => h.ToString()).ToArray();
                        }
                    }

                    throw httpException;
                }

                // Gather all headers and content headers together in one dictionary
                Dictionary<string, string> headers = new Dictionary<string, string>();
                // Repeated values are joined with commas, e.g. two Set-Cookie values a=1 and b=2
                // become "a=1,b=2"; content headers are copied second, so they win on a shared
                // key.
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Headers)
                {
                    headers[header.Key] = string.Join(",", header.Value);
                }
                foreach (KeyValuePair<string, IEnumerable<string>> header in response.Content.Headers)
                {
                    headers[header.Key] = string.Join(",", header.Value);
                }

                // The status code is not part of the result; reaching this point means it was a
                // success code.
                return new CalendarWebResponse(responseContent, headers);
            }
        }
    }
}
