/*
 * Sends DAV HTTP requests with Basic authentication and turns failures into account exceptions.
 * DavBasicConnection takes the cancellation and security contexts from its scope when constructed.
 * Each request builds the Authorization header from the current user name and password, runs
 * through ScopedWebRequest, and wraps the response body and headers in an XHttpWebResponse. On
 * error, 302 and 301 responses are followed until the redirect budget runs out. 401 responses and
 * authentication failures become AccountAuthorizationException, and anything else is rethrown as
 * DavAccountRequestException carrying method, URL, request body, response body and status code.
 */
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using Dav.Client;
using Dav.Client.Common;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Exceptions;
using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.ProviderBase.Context;

namespace XCalendarApp.CalDavProvider;

/// <summary>
/// Adds the HTTP status code to the account request exception; it is null when the failure was not
/// an HttpException.
/// </summary>
public class DavAccountRequestException : XCalendarApp.ProviderBase.Exceptions.AccountRequestException, IHttpExceptionInfo
{
    public HttpStatusCode? StatusCode { get; private set; }

    public DavAccountRequestException(string message = "AccountRequestException", string httpMethod = null, string requestUrl = null, string requestData = null, string responseData = null, Exception innerException = null, HttpStatusCode? httpStatusCode = null)
        : base(message, httpMethod, requestUrl, requestData, responseData, innerException)
    {
        this.StatusCode = httpStatusCode;
    }

    /// <summary>
    /// Explicit interface implementation that exposes the base class's ResponseData through
    /// IHttpExceptionInfo.
    /// </summary>
    string IHttpExceptionInfo.ResponseData => this.ResponseData;
}

public class DavBasicConnection : IConnection
{
    private readonly ICancellationContext _cancellationContext;
    /// <summary>
    /// Read on each access, so every request uses the token of the context captured at
    /// construction.
    /// </summary>
    private CancellationToken CancelToken => this._cancellationContext.CancellationToken;

    private readonly IAccountSecurityInfoContext _accountSecurityInfoContext;
    /// <summary>
    /// Built fresh on each request from the context's current credentials, for example "user" and
    /// "pass" become "user:pass", UTF-8 encoded, then "Basic dXNlcjpwYXNz".
    /// </summary>
    private string Authorization
    {
        get
        {
            var userName = this._accountSecurityInfoContext.AccountSecurityInfo.UserName;
            var password = this._accountSecurityInfoContext.AccountSecurityInfo.Password;
            string auth = userName + ":" + password;
            auth = Convert.ToBase64String(Encoding.UTF8.GetBytes(auth));
            auth = "Basic " + auth;
            return auth;
        }
    }

    private readonly ScopedWebRequest _scopedWebRequest;

    /// <summary>
    /// Context values are taken once here, so the contexts must already be set in the scope when
    /// this scoped instance is first resolved.
    /// </summary>
    public DavBasicConnection(IContextAccessor<ICancellationContext> cancellationContext, IContextAccessor<IAccountSecurityInfoContext> accountSecurityInfoContext, ScopedWebRequest scopedWebRequest)
    {
        this._cancellationContext = cancellationContext.Value;
        this._accountSecurityInfoContext = accountSecurityInfoContext.Value;
        this._scopedWebRequest = scopedWebRequest;
    }

    public async Task<XHttpWebResponse> Request(Uri url, string method, string contentType, string requestContent, Dictionary<string, string> requestHeaders)
    {
        // Default overload allows up to 5 redirects, so at most 6 requests for one call.
        return await this.Request(url, method, contentType, requestContent, requestHeaders, 5);
    }

    public async Task<XHttpWebResponse> Request(Uri url, string httpMethod, string contentType, string requestContent, Dictionary<string, string> requestHeaders, int maxRedirects)
    {
        // The default client requirements are used for every request made by this connection.
        const XHttpClientRequirements httpClientRequest = XHttpClientRequirements.Default;
        try
        {
            var webResponse = await this._scopedWebRequest.ExecuteRaw(this.CancelToken, httpClientRequest, url.ToString(), httpMethod, contentType, requestContent, this.Authorization, requestHeaders, null, false, true, Encoding.UTF8);
            var xHttpWebResponse = new XHttpWebResponse(webResponse.ResponseContent, new HeaderCollection(webResponse.ResponseHeaders));
            return xHttpWebResponse;
        }
        catch (Exception e)
        {
            string responseData = null;

            if (e is BraneLin.Apps.Common.Net.Exceptions.HttpException httpEx)
            {
                // Only 302 Found and 301 Moved are treated as redirects; the retry keeps the
                // method, body and headers and decrements the budget, e.g. 5, 4, ..., 0.
                if (httpEx.HasHttpStatusCode(HttpStatusCode.Found) || httpEx.HasHttpStatusCode(HttpStatusCode.Moved))
                {
                    // With no usable Location or no redirects left, this falls through and is
                    // reported as a request failure.
                    if (httpEx.Location != null && maxRedirects > 0
                        && Uri.TryCreate(url, httpEx.Location, out var newUrl))
                    {
                        // Location is resolved against the current address, so relative ones work.
                        return await this.Request(newUrl, httpMethod, contentType, requestContent, requestHeaders, maxRedirects - 1);
                    }
                }
                else if (httpEx.HasHttpStatusCode(HttpStatusCode.Unauthorized))
                {
                    // Digest is detected only when there is exactly one WWW-Authenticate challenge
                    // whose first word, compared case-insensitively, is "digest", e.g. "Digest
                    // realm=x"; several challenges or a Basic challenge fall to
                    // InvalidUsernameOrPassword.
                    if (httpEx.WwwAuthenticate != null && httpEx.WwwAuthenticate.Length == 1 && httpEx.WwwAuthenticate[0] != null && httpEx.WwwAuthenticate[0].Split(' ')[0].ToLower() == "digest")
                    {
                        throw new AccountAuthorizationException(AccountAuthorizationErrorCode.DigestNotSupported, "Digest authentication not supported, please try to enable Basic authentication on your server.");
                    }
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.InvalidUsernameOrPassword, "Not authorized");
                }
                // Reached for other HTTP errors and for redirects that were not followed, so the
                // response body is kept for the exception below.
                responseData = httpEx.ResponseContent;
            }
            else if(e is BraneLin.Apps.Common.Net.Exceptions.HttpAuthenticationFailureException authFailEx)
            {
                // Authentication failures reported by the web request layer map to the same code
                // as a 401.
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.InvalidUsernameOrPassword, authFailEx.Message);
            }
            // The message joins the error text and the response body, e.g. "Timeout : NO RESPONSE"
            // when no HTTP response was captured.
            throw new DavAccountRequestException(e.Message + " : " + (responseData ?? "NO RESPONSE"), httpMethod, url.ToString(), requestContent, responseData, e, (e as BraneLin.Apps.Common.Net.Exceptions.HttpException)?.StatusCode);
        }
    }
}
