using System.Text;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using HttpMethod = BraneLin.Apps.Common.Net.Types.HttpMethod;

namespace BraneLin.Apps.Common.Net.WebRequests;

/// <summary>
/// Sends requests for one service scope (e.g. one account sync). Its clients come from the scope's
/// OneHttpClientFactory and are disposed with the scope. Failures surface as OneHttpClient raises
/// them: HttpException for refused connections and non-success statuses, OperationCanceledException
/// for cancellation and timeouts.
/// </summary>
public class ScopedWebRequest(OneHttpClientFactory oneHttpClientFactory, ILogger logger)
{
    /// <summary>
    /// Returns only the response body. acceptedMediaTypes become the Accept header.
    /// </summary>
    public async Task<string> Execute(CancellationToken cancellationToken, XHttpClientRequirements httpClientRequirements,
        string url, HttpMethod httpMethod, string body, string bodyMediaType = null, string[] acceptedMediaTypes = null,
        Dictionary<string, string> headers = null, HttpCredential credential = null, bool followRedirectsAutomatically = true,
        bool disableCompression = false, Encoding responseEncoding = null)
    {
        if (acceptedMediaTypes != null)
        {
            headers = headers == null ? new Dictionary<string, string>() : new Dictionary<string, string>(headers);
            headers["Accept"] = string.Join(", ", acceptedMediaTypes);
        }

        var response = await ExecuteRaw(cancellationToken, httpClientRequirements, url, httpMethod.ToString(), bodyMediaType, body,
            null, headers, credential, followRedirectsAutomatically, !disableCompression, responseEncoding);
        return response.ResponseContent;
    }

    /// <summary>
    /// Returns body and headers. authorizationHeader is sent as-is, so it carries its scheme, e.g.
    /// "Basic ..." or a token made by ToBearerToken. Compressed responses are decoded by the
    /// platform's message handler, so allowCompression adds nothing here. A failed request is
    /// logged as a warning unless suppressWarnings is set.
    /// </summary>
    public async Task<OneWebResponse> ExecuteRaw(CancellationToken cancellationToken, XHttpClientRequirements httpClientRequirements,
        string url, string httpMethod, string contentType, string requestContent, string authorizationHeader = null,
        Dictionary<string, string> requestHeaders = null, HttpCredential credential = null, bool allowAutoRedirect = true,
        bool allowCompression = false, Encoding responseEncoding = null, bool suppressWarnings = false)
    {
        var httpClient = oneHttpClientFactory.Create(httpClientRequirements, contentType, credential, allowAutoRedirect,
            responseEncoding: responseEncoding);
        try
        {
            return await httpClient.ExecuteRequest(cancellationToken, url, httpMethod, requestContent, authorizationHeader, requestHeaders);
        }
        catch (HttpException ex) when (!suppressWarnings)
        {
            logger.LogWarning($"Web request {httpMethod.ToUpperInvariant()} failed ({ex.StatusCode?.ToString() ?? "no response"}): {ex.Message}");
            throw;
        }
    }
}
