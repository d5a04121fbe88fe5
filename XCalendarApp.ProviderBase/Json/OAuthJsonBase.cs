using System;
using System.Collections.Generic;
#if DEBUG
#endif
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Net;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;
using PrideTia.Apps.Model.Exceptions;

namespace XCalendarApp.ProviderBase.Json
{
    public abstract class OAuthJsonBase
    {
        protected OAuth2Base mOAuth2;
        protected bool UseAuthorizationHeaderToken;
        protected abstract string BaseApiUrl { get; }

        protected CancellationToken mCancellationToken { get; private set; }

        protected OAuthJsonBase(CancellationToken cancellationToken, OAuth2Base oAuth2)
        {
            this.mCancellationToken = cancellationToken;
            mOAuth2 = oAuth2;
        }

        protected Task<T> GetData<T>(string param, bool refreshAllowed = true, Dictionary<string, string> requestHeaders = null) where T : new()
        {
            return GetData<T>(BaseApiUrl, param, refreshAllowed, requestHeaders);
        }

        protected Task<T> GetData<T>(string baseApiUrl, string param, bool refreshAllowed = true, Dictionary<string, string> requestHeaders = null) where T : new()
        {
            return ExecuteRequest<T>(baseApiUrl, param, HttpMethod.Get, null, refreshAllowed, requestHeaders);
        }

        protected Task<T> GetDataRaw<T>(string url) where T : new()
        {
            return ExecuteRequestRaw<T>(url, HttpMethod.Get);
        }

        protected async Task<TResult> PostData<TResult, TRequest>(string baseApiUrl, string param, TRequest requestData, bool refreshAllowed = true, Dictionary<string, string> requestHeaders = null)
            where TResult : new()
            where TRequest : new()
        {
            var requestDataString = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(baseApiUrl, param, HttpMethod.Post, requestDataString, refreshAllowed, requestHeaders);
        }

        protected async Task<TResult> PutData<TResult, TRequest>(string baseApiUrl, string param, TRequest requestData, bool refreshAllowed = true, Dictionary<string, string> requestHeaders = null)
            where TResult : new()
            where TRequest : new()
        {
            var requestDataString = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(baseApiUrl, param, HttpMethod.Put, requestDataString, refreshAllowed, requestHeaders);
        }

        protected async Task<TResult> PatchData<TResult, TRequest>(string baseApiUrl, string param, TRequest requestData, bool refreshAllowed = true, Dictionary<string, string> requestHeaders = null)
            where TResult : new()
            where TRequest : new()
        {
            var requestDataString = await JsonUtility.EncodeJsonASync(requestData);
            return await ExecuteRequest<TResult>(baseApiUrl, param, HttpMethod.Patch, requestDataString, refreshAllowed, requestHeaders);
        }

        protected Task<object> DeleteData(string baseApiUrl, string param, bool refreshAllowed = true)
        {
            return ExecuteRequest<object>(baseApiUrl, param, HttpMethod.Delete, null, refreshAllowed, null);
        }

        protected virtual async Task<T> ExecuteRequest<T>(string baseApiUrl, string param,
                HttpMethod httpMethod, string requestData, bool refreshAllowed, Dictionary<string, string> requestHeaders = null)
                where T : new()
        {
            if (mOAuth2 == null)
            {
                throw new Exception("Token is not specified");
            }

            T retVal;
            string fullUrl = null;
            string url;
            string logUrl;

            if (UseAuthorizationHeaderToken)
            {
                fullUrl = mOAuth2.GetAccessTokenString();
                url = string.Format("{0}{1}", baseApiUrl, param);
                logUrl = url;
            }
            else
            {
                string delimiter = "?";
                if (param.Contains("?"))
                    delimiter = "&";
                url = string.Format("{0}{1}{2}access_token={3}", baseApiUrl, param, delimiter, mOAuth2.GetAccessTokenString());
                logUrl = string.Format("{0}{1}{2}access_token=***", baseApiUrl, param, delimiter);
            }

            string responseStr = null;
            try
            {
                Logger.LogDebug(Module.Network, "Json Request: " + logUrl);
                Logger.LogDebug(Module.Network, "Json Request data: " + requestData);
                string contentType = null;
                if (requestData != null)
                    contentType = "application/json";
                responseStr = await JsonHttpWebRequest.Execute(mCancellationToken, XHttpClientRequirements.Default, url, fullUrl, httpMethod, contentType, requestData, requestHeaders);

                Logger.LogDebug(Module.Network, "Json Response data: " + responseStr);

                retVal = await JsonUtility.DecodeJsonASync<T>(responseStr);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                HandleExecuteRequestException(httpMethod, requestData, refreshAllowed, url, responseStr, exception);

                // Try to handle "Unauthorized" errors to request a new token the refreshAllowed flag should prevend unthinkable loops
                try
                {
                    await mOAuth2.RefreshAccessToken();
                }
                catch (OperationCanceledException)
                {
                    throw;
                }
                catch (Exception ex2)
                {
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, ex2.Message, ex2);
                }
                retVal = await ExecuteRequest<T>(baseApiUrl, param, httpMethod, requestData, false, requestHeaders);
            }

            return retVal;
        }

        protected async Task<T> ExecuteGetLink<T>(string url, Dictionary<string, string> requestHeaders) where T : new()
        {
            return await ExecuteRequest<T>(url, "", HttpMethod.Get, null, true, requestHeaders);
        }

        private async Task<T> ExecuteRequestRaw<T>(string url, HttpMethod requestType) where T : new()
        {
            T retVal;
            string responseStr = null;
            try
            {
                Logger.LogDebug(Module.Network, "Json Request: " + url);
                string requestData = null;

                responseStr = await JsonHttpWebRequest.Execute(mCancellationToken, XHttpClientRequirements.Default, url, requestType, requestData, null);
                Logger.LogDebug(Module.Network, "Json Response data: " + responseStr);

                retVal = await JsonUtility.DecodeJsonASync<T>(responseStr);
            }
            catch (OperationCanceledException)
            {
                throw;
            }
            catch (Exception exception)
            {
                HandleExecuteRequestException(requestType, null, false, url, responseStr, exception);
                throw new AccountAuthorizationException(AccountAuthorizationErrorCode.TokenInvalid, exception.Message, exception);
            }
            return retVal;
        }

        private void HandleExecuteRequestException(HttpMethod httpMethod, string requestData, bool refreshAllowed, string url, string responseStr, Exception ex)
        {
            string message = null;

            // Try to handle "Unauthorized" errors to request a new token the refreshAllowed flag should prevend unthinkable loops
            HttpException httpException = ex as HttpException;
            if (httpException != null)
            {
                if (httpException.HasHttpStatusCode(HttpStatusCode.Unauthorized) && refreshAllowed && (mOAuth2.HasRefreshToken) )
                {
                    return;
                }
                else if(httpException.HasHttpStatusCode(HttpStatusCode.Unauthorized))
                {
                    throw new AccountAuthorizationException(AccountAuthorizationErrorCode.Unknown, httpException.ReasonPhrase ?? "Unauthorized (no reason given)", ex);
                }
                responseStr = httpException.ResponseContent;
                if (!string.IsNullOrEmpty(responseStr))
                {
                    message = HandleProviderResponseErrorContent(httpException, url, httpMethod, requestData);
                }
            }
            throw new AccountRequestException(message ?? ex.Message, httpMethod.ToString(), url, requestData, responseStr, ex);
        }

        /// <summary>
        /// Provides access to provider specific handling of the response content associated with a request.
        /// </summary>
        /// <returns>Optionally provides a custome error message which will be included in the <see cref="AccountRequestException" />.</returns>
        protected abstract string HandleProviderResponseErrorContent(HttpException httpException, string url, HttpMethod httpMethod, string requestData);
    }
}
