using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Net.Types;
using System.Globalization;
using System.Net;
using System.Text;
using HttpClient = System.Net.Http.HttpClient;
using HttpRequestMessage = System.Net.Http.HttpRequestMessage;
using StringContent = System.Net.Http.StringContent;
using DependencyServices = BraneLin.Apps.Common.DependencyServices.XDependencyService;

namespace BraneLin.Apps.Common.Net.HttpClients;

/// <summary>
/// Carries a response body with headers flattened to single strings, multiple values being joined
/// with commas.
/// </summary>
public class OneWebResponse(string responseContent, Dictionary<string, string> responseHeaders)
{
    public string ResponseContent = responseContent;
    public Dictionary<string, string> ResponseHeaders = responseHeaders;
}


/// <summary>
/// Wraps an HttpClient and owns it: Dispose disposes it, and the null assignment makes a second
/// Dispose a no-op.
/// </summary>
public class OneHttpClient : IDisposable
{
    private readonly string _mediaType;
    private readonly bool _addUserAgentHeader;
    private readonly Encoding _responseEncoding;
    private readonly ILogger _logger;
    private HttpClient _httpClient;

    public OneHttpClient(ILogger logger, HttpClient httpClient, string mediaType, bool addUserAgentHeader = false, Encoding responseEncoding = null)
    {
        _logger = logger;
        _httpClient = httpClient;
        _addUserAgentHeader = addUserAgentHeader;
        _mediaType = mediaType;
        _responseEncoding = responseEncoding;
    }

    public void Dispose()
    {
        if (_httpClient != null)
        {
            _httpClient.Dispose();
            _httpClient = null;
        }
    }

    /// <summary>
    /// The enum's name becomes the method string and is upper-cased in the other overload, so Get
    /// is sent as "GET".
    /// </summary>
    public async Task<OneWebResponse> ExecuteRequest(CancellationToken cancellationToken,
        string url, Types.HttpMethod httpMethod, string requestContent, string authorizationHeader = null,
        Dictionary<string, string> requestHeaders = null)
    {
        return await ExecuteRequest(cancellationToken, url, httpMethod.ToString(), requestContent, authorizationHeader, requestHeaders);
    }

    /// <summary>
    /// Execute a request in a HTTP client.
    /// </summary>
    /// <param name="authorizationHeader">The 'Authorization' header value. E.g: new AuthenticationHeaderValue("AWS4-HMAC-SHA256", phAwsApiKey).ToString()</param>
    public async Task<OneWebResponse> ExecuteRequest(CancellationToken cancellationToken,
        string url, string httpMethod, string requestContent, string authorizationHeader = null,
        Dictionary<string, string> requestHeaders = null)
    {
        var uri = new Uri(url);
        if (NetworkSettings.Instance.HttpsOnly && !uri.Scheme.Equals("https", StringComparison.OrdinalIgnoreCase))
        {
            throw new Exception(DependencyServices.XDependencyService.Get<ILocalizer>().GetString("HttpsOnlyMessage"));
        }

        // Upper-casing lets callers pass "post" and still send "POST".
        var httpRequestMessage = new HttpRequestMessage()
        {
            Method = new System.Net.Http.HttpMethod(httpMethod.ToUpper()), RequestUri = new Uri(url)
        };

        if (_addUserAgentHeader)
        {
            // TryParseAdd skips a value it cannot parse instead of throwing.
            httpRequestMessage.Headers.UserAgent.TryParseAdd("curl/7.54");
        }

        var userLanguage = CultureInfo.CurrentUICulture.Name;
        // Accept-Language is taken from the current UI culture's name, for example "de-DE".
        httpRequestMessage.Headers.AcceptLanguage.TryParseAdd(userLanguage);

        if (authorizationHeader != null)
        {
            // HttpRequestHeader.Authorization.ToString() yields "Authorization". The value is
            // added with validation, so a malformed value throws here.
            httpRequestMessage.Headers.Add(HttpRequestHeader.Authorization.ToString(), authorizationHeader);
        }

        if (requestHeaders != null)
        {
            foreach (var header in requestHeaders)
            {
                // These are request headers only. A content header such as Content-Type makes
                // Headers.Add throw InvalidOperationException, because the media type comes from
                // _mediaType.
                httpRequestMessage.Headers.Add(header.Key, header.Value);
            }
        }

        if (requestContent != null)
        {
            // No content is attached for a null body. A non-null body is sent as UTF-8 with the
            // client's media type.
            httpRequestMessage.Content = new StringContent(requestContent, Encoding.UTF8, _mediaType);
        }

        System.Net.Http.HttpResponseMessage response = null;
        string responseContent = null;
        try
        {
            _logger.LogDebug(Module.Network, $"ExecuteRequest: {httpMethod.ToUpperInvariant()} {url}" + Environment.NewLine +
                          requestContent);

            response = await _httpClient.SendAsync(httpRequestMessage, cancellationToken);

            // Without an explicit encoding, ReadAsStringAsync decodes using the response's
            // declared charset. With one, the raw bytes are decoded with it whatever the server
            // declared.
            if (_responseEncoding == null)
            {
                responseContent = await response.Content.ReadAsStringAsync();
            }
            else
            {
                var responseBytes = await response.Content.ReadAsByteArrayAsync();
                responseContent = _responseEncoding.GetString(responseBytes, 0, responseBytes.Length);
            }

            // The body is read and logged before the status check, so an error response's body is
            // still available to the HttpException built below.
            _logger.LogDebug(Module.Network, $"ExecuteRequest: Response" + Environment.NewLine +
                                              responseContent);
            
            // error response handling
            response.EnsureSuccessStatusCode();
        }
        catch (OperationCanceledException operationCanceledException)
        {
            // The OperationCanceledException catch comes before the general one, so cancellations
            // and HttpClient timeouts are not turned into HttpException. An authentication failure
            // wrapped inside a cancellation is rethrown as itself.
            if (operationCanceledException.InnerException is HttpAuthenticationFailureException httpAuthenticationFailureException)
            {
                // Throw more detailed exception
                throw httpAuthenticationFailureException;
            }

            throw new OperationCanceledException("Cancel ExecuteRequest", operationCanceledException);
        }
        catch (Exception ex)
        {
            // Everything else lands here, including the HttpRequestException from
            // EnsureSuccessStatusCode and network errors. The original exception is kept as the
            // inner exception.
            HttpException httpException = new HttpException(ex.Message, ex);

            httpException.RequestUrl = url;
            httpException.RequestContent = requestContent;
            httpException.HttpMethod = httpMethod;

            // The response is null when SendAsync itself failed, so only the request details are
            // filled in.
            if (response != null)
            {
                httpException.StatusCode = response.StatusCode;
                httpException.ReasonPhrase = response.ReasonPhrase;
                httpException.ResponseContent = responseContent;
                if (response.Headers.TryGetValues(HttpResponseHeader.Location.ToString(), out var locationValue))
                {
                    httpException.Location = locationValue.FirstOrDefault();
                }

                if (response.Headers.WwwAuthenticate != null)
                {
                    httpException.WwwAuthenticate = response.Headers.WwwAuthenticate.Select(h => h.ToString()).ToArray();
                }
            }
            throw httpException;
        }

        // Get response headers
        var responseHeaders = new Dictionary<string, string>();
        // Response headers are copied first, then content headers, and a content header with the
        // same name overwrites the earlier entry. Two Set-Cookie values "a=1" and "b=2" become
        // "a=1,b=2".
        foreach (var header in response.Headers)
        {
            responseHeaders[header.Key] = string.Join(",", header.Value);
        }
        foreach (var header in response.Content.Headers)
        {
            responseHeaders[header.Key] = string.Join(",", header.Value);
        }

        return new OneWebResponse(responseContent, responseHeaders);
    }

    private static readonly string[] excludeLogResponseHeaders =
    [
        "Date",
        "Server",
        "Cache-Control",
        "Pragma",
        "Set-Cookie",
        "Transfer-Encoding",
        "Vary",
        "Expires",
        "Accept-Ranges",
        "Content-Length"
    ];
}
