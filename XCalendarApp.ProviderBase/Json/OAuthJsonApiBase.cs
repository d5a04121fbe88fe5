/*
 * Base for provider JSON APIs that send requests through a scoped OAuth JSON web request and turn
 * failures into account exceptions. The Get, Post, Put, Patch and Delete helpers all funnel into
 * ExecuteRequest, and the body-carrying ones first encode the request object to JSON. GetDataRaw
 * instead goes through the plain scoped web request and decodes the response itself. Both paths
 * rethrow cancellation unchanged, map a failed token refresh to a TokenInvalid authorization
 * error, and send every other exception to HandleExecuteRequestException, which asks the subclass
 * for a provider error message from the response body.
 */
using System.Net;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;
using PrideTia.Apps.Model.Exceptions;
using XCalendarApp.Common.Json;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.ProviderBase.Json
{
    public abstract class OAuthJsonApiBase
    {
        /// <summary>
        /// Captured once in the constructor, so the cancellation context must already be available
        /// from the accessor when the API object is created.
        /// </summary>
        private readonly ICancellationContext _cancellationContext;
        private readonly ScopedOAuthJsonWebRequest _scopedOAuthJsonWebRequest;
        private readonly ScopedWebRequest _scopedWebRequest;

        protected abstract string BaseApiUrl { get; }

        /// <summary>
        /// Passed unchanged with every OAuth request in ExecuteRequest and ignored by the raw path;
        /// subclasses set it before making calls.
        /// </summary>
        protected bool UseQueryStringAuthorizationToken = false;

        protected CancellationToken mCancellationToken => _cancellationContext.CancellationToken;

        protected OAuthJsonApiBase(IContextAccessor<ICancellationContext> cancellationContextAccessor, ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest, ScopedWebRequest scopedWebRequest)
        {
            _cancellationContext = cancellationContextAccessor.Value;
            _scopedOAuthJsonWebRequest = scopedOAuthJsonWebRequest;
            _scopedWebRequest = scopedWebRequest;
        }

        protected Task<T> GetData<T>(string param, Dictionary<string, string> requestHeaders = null) where T : new()
        {
            return this.GetData<T>(BaseApiUrl, param, requestHeaders);
        }

        protected Task<T> GetData<T>(string baseApiUrl, string param, Dictionary<string, string> requestHeaders = null) where T : new()
        {
            return ExecuteRequest<T>(baseApiUrl, param, HttpMethod.Get, null, requestHeaders);
        }

        /// <summary>
        /// Takes a complete URL and passes it as the base with an empty parameter, so BaseApiUrl is
        /// not prepended.
        /// </summary>
        protected async Task<T> ExecuteGetLink<T>(string url, Dictionary<string, string> requestHeaders) where T : new()
        {
            return await this.ExecuteRequest<T>(url, "", HttpMethod.Get, null, requestHeaders);
        }

        protected async Task<TResult> PostData<TResult, TRequest>(string param, TRequest requestData, Dictionary<string, string> requestHeaders = null) where TResult : new() where TRequest : new()
        {
            string json = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(BaseApiUrl, param, HttpMethod.Post, json, requestHeaders);
        }

        protected async Task<TResult> PutData<TResult, TRequest>(string param, TRequest requestData, Dictionary<string, string> requestHeaders = null) where TResult : new() where TRequest : new()
        {
            string json = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(BaseApiUrl, param, HttpMethod.Put, json, requestHeaders);
        }

        protected async Task<TResult> PatchData<TResult, TRequest>(string param, TRequest requestData, Dictionary<string, string> requestHeaders = null) where TResult : new() where TRequest : new()
        {
            string json = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(BaseApiUrl, param, HttpMethod.Patch, json, requestHeaders);
        }

        protected Task<object> DeleteData(string param)
        {
            return ExecuteRequest<object>(BaseApiUrl, param, HttpMethod.Delete, null);
        }

        protected async Task<T> ExecuteRequest<T>(string baseApiUrl, string param, HttpMethod httpMethod, string requestData, Dictionary<string, string> requestHeaders = null) where T : new()
        {
            string responseStr = null;

            // Plain concatenation with no separator added: base "api/" and param "items?x=1" give
            // "api/items?x=1", so one side must supply the slash.
            var url = baseApiUrl + param;
            try
            {
                return await _scopedOAuthJsonWebRequest.ExecuteRequest<T>(url, httpMethod, requestData, requestHeaders, UseQueryStringAuthorizationToken);
            }
            catch (OperationCanceledException)
            {
                // Caught first so that cancellation is never wrapped as a request error by the
                // general catch below.
                throw;
            }
            catch (RefreshTokenException ex)
            {
                // A failed token refresh reaches callers as an authorization error with code
                // TokenInvalid, with the original kept as the inner exception.
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, "Error refresh access token", ex);
            }
            catch (Exception ex)
            {
                // responseStr is still null at this point; the handler takes any response body
                // from the HttpException instead.
                throw HandleExecuteRequestException(httpMethod, requestData, url, responseStr, ex);
            }
        }


        protected Task<T> GetDataRaw<T>(string url) where T : new()
        {
            return ExecuteRequestRaw<T>(url, HttpMethod.Get);
        }


        /// <summary>
        /// Uses the plain scoped web request rather than the OAuth one, and decodes the JSON itself
        /// after logging the URL and the full response at debug level.
        /// </summary>
        private async Task<T> ExecuteRequestRaw<T>(string url, HttpMethod requestType) where T : new()
        {
            string responseStr = null;
            try
            {
                Logger.LogDebug(Module.Network, "Json Request: " + url);

                string requestData = null;

                responseStr = await _scopedWebRequest.Execute(mCancellationToken,
                    XHttpClientRequirements.Default, url, requestType, requestData);

                Logger.LogDebug(Module.Network, "Json Response data: " + responseStr);

                return await JsonUtility.DecodeJsonASync<T>(responseStr);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (RefreshTokenException ex)
            {
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, "Error refresh access token", ex);
            }
            catch (Exception ex)
            {
                throw HandleExecuteRequestException(requestType, null, url, responseStr, ex);
            }
		}


        /// <summary>
        /// Returns the mapped exception rather than throwing it, so callers can throw it. Order
        /// matters. An HTTP 401 becomes TokenInvalid before anything else, using the reason phrase
        /// or a fixed fallback. Otherwise a non-empty response body goes to the subclass for a
        /// provider message. Next, an HttpAuthenticationFailureException becomes TokenInvalid.
        /// Anything else becomes an AccountRequestException carrying the provider message, or the
        /// original message if there is none.
        /// </summary>
        private Exception HandleExecuteRequestException(HttpMethod httpMethod, string requestData, string url, string responseStr, Exception ex)
        {
            string providerErrorMessage = null;

            {
                var httpEx = ex as HttpException;
                if (httpEx != null)
                {
                    if (httpEx.HasHttpStatusCode(HttpStatusCode.Unauthorized))
                        return new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, httpEx.ReasonPhrase ?? "Unauthorized (no reason given)", ex);

                    responseStr = httpEx.ResponseContent;
                    if (!string.IsNullOrEmpty(responseStr))
                    {
                        providerErrorMessage = HandleProviderResponseErrorContent(httpEx, url, httpMethod, requestData);
                    }
                }
            }

            {
                var httpAuthFailureEx = ex as HttpAuthenticationFailureException;
                if (httpAuthFailureEx != null)
                    return new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, httpAuthFailureEx.Message);
            }

            return new AccountRequestException(providerErrorMessage ?? ex.Message, httpMethod.ToString(), url, requestData, responseStr, ex);
        }


        /// <summary>
        /// Subclasses parse the provider's error body from the HttpException; returning null makes
        /// the original exception message be used.
        /// </summary>
        protected abstract string HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string requestData);
    }
}
