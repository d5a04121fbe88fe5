/*
 * Sends Google DAV requests with the current OAuth access token as a bearer header and wraps the
 * raw result in the DAV client's response type. Request always starts with a refresh permitted.
 * ExecuteRequest handles an unauthorized reply by refreshing the token and calling itself again
 * with refresh disabled, so at most two attempts are made. Every other failure is rethrown as
 * AccountRequestException, carrying the server's response text when there was one.
 */
using BraneLin.Apps.Common.Net;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using Dav.Client.Common;
using PrideTia.Apps.Model.Exceptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Threading.Tasks;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.CalDavProvider.Google;

/// <summary>
/// Google establishes its own token context for requests instead of relying on the accountContext.
/// This connection sends the OAuth2 access token as bearer token and refreshes it once when a request is unauthorized.
/// </summary>
public class DavGoogleConnection : IConnection
{
    private readonly ICancellationContext _cancellationContext;
    private IOAuthTokenService _oAuthToken;
    private readonly ScopedWebRequest _scopedWebRequest;

    public DavGoogleConnection(IContextAccessor<ICancellationContext> cancellationContextAccessor,
        IOAuthTokenService oAuthToken, ScopedWebRequest scopedWebRequest)
    {
        // The context value is read once here, so every request from this instance uses the
        // cancellation token current at construction.
        _cancellationContext = cancellationContextAccessor.Value;
        _oAuthToken = oAuthToken;
        _scopedWebRequest = scopedWebRequest;
    }

    public Task<XHttpWebResponse> Request(Uri url, string method, string contentType, string requestContent,
        Dictionary<string, string> requestHeaders)
    {
        return ExecuteRequest(url, method, contentType, requestContent, requestHeaders, true);
    }

    public async Task<XHttpWebResponse> ExecuteRequest(Uri url, string httpMethod, string contentType,
        string requestContent, Dictionary<string, string> requestHeaders, bool refreshAllowed)
    {
        try
        {
            // The token string is fetched anew on each attempt, so the retry after a refresh sends
            // the new token.
            var response = await _scopedWebRequest.ExecuteRaw(_cancellationContext.CancellationToken,
                XHttpClientRequirements.Default, url.ToString(), httpMethod, contentType, requestContent,
                _oAuthToken.GetAccessTokenString()
                    .ToBearerToken(), requestHeaders, allowCompression: true, suppressWarnings: true);

            return new XHttpWebResponse(response.ResponseContent, new HeaderCollection(response.ResponseHeaders));
        }
        catch (Exception exception) {
            // The response body is captured before the retry check so the final exception can
            // report what the server returned.
            string? responseText = null;
            if (exception is HttpException httpException) {
                responseText = httpException.ResponseContent;
            }

            // A refresh is tried only for HTTP 401 on the first attempt; a second 401 falls
            // through to AccountRequestException.
            if (refreshAllowed && exception is HttpException httpEx && httpEx.HasHttpStatusCode(HttpStatusCode.Unauthorized)) {
                try {
                    await _oAuthToken.RefreshAccessToken();
                }
                catch (OperationCanceledException) {
                    // Cancellation is passed through unchanged rather than being reported as an
                    // invalid token.
                    throw;
                }
                catch (Exception ex) {
                    // Any other refresh failure is reported as an authorization error with code
                    // TokenInvalid.
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid,
                        ex.Message, ex);
                }

                // Passing false stops the recursion: this retry cannot trigger another refresh.
                return await ExecuteRequest(url, httpMethod, contentType, requestContent, requestHeaders, false);
            }

            // When the failure carried no response body, the message ends in " : NO RESPONSE".
            throw new AccountRequestException(exception.Message + " : " + (responseText ?? "NO RESPONSE"), httpMethod, url.ToString(), requestContent, responseText, exception);
        }
    }
}
