using System.Net;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using HttpMethod = BraneLin.Apps.Common.Net.Types.HttpMethod;

namespace BraneLin.Apps.Common.Net.WebRequests;

/// <summary>
/// Sends JSON requests authorized with the scope's OAuth access token. Token, OAuth settings and
/// cancellation come from the scope's contexts.
/// </summary>
public class ScopedOAuthJsonWebRequest(IContextAccessor<ICancellationContext> cancellationContextAccessor,
    IOAuthTokenService oAuthTokenService, IOAuthJsonWebRequestSerializer serializer, OneHttpClientFactory oneHttpClientFactory)
{
    private const string JsonMediaType = "application/json";

    /// <summary>
    /// A 401 answer is retried once after a token refresh when a refresh token exists; a failed
    /// refresh throws RefreshTokenException. Any other failure is thrown as is (HttpException,
    /// OperationCanceledException). The response body is decoded into T.
    /// </summary>
    public async Task<T> ExecuteRequest<T>(string url, HttpMethod httpMethod, string requestData,
        Dictionary<string, string> requestHeaders = null, bool useQueryStringAuthorizationToken = false)
    {
        try
        {
            return await Execute<T>(url, httpMethod, requestData, requestHeaders, useQueryStringAuthorizationToken);
        }
        catch (HttpException ex) when (ex.HasHttpStatusCode(HttpStatusCode.Unauthorized) && oAuthTokenService.HasRefreshToken)
        {
            await oAuthTokenService.RefreshAccessToken();
            return await Execute<T>(url, httpMethod, requestData, requestHeaders, useQueryStringAuthorizationToken);
        }
    }

    /// <summary>
    /// The token goes either into the Authorization header as Bearer token or into the query
    /// string as access_token.
    /// </summary>
    private async Task<T> Execute<T>(string url, HttpMethod httpMethod, string requestData,
        Dictionary<string, string> requestHeaders, bool useQueryStringAuthorizationToken)
    {
        var accessToken = oAuthTokenService.GetAccessTokenString();
        string authorizationHeader = null;
        if (useQueryStringAuthorizationToken)
        {
            url += (url.Contains('?') ? "&" : "?") + "access_token=" + Uri.EscapeDataString(accessToken);
        }
        else
        {
            authorizationHeader = accessToken.ToBearerToken();
        }

        var httpClient = oneHttpClientFactory.Create(default, JsonMediaType);
        var response = await httpClient.ExecuteRequest(cancellationContextAccessor.Value.CancellationToken, url, httpMethod,
            requestData, authorizationHeader, requestHeaders);
        return serializer.Decode<T>(response.ResponseContent);
    }
}
