/*
 * Wraps the licensing server's account endpoints as typed async calls, each built from a relative
 * path, an HTTP method and an optional JSON body. Every public method funnels into ExecuteRequest,
 * which prefixes the fixed API base, sends through the injected OAuth JSON request object and
 * turns server validation errors into AccountManagementException. Request bodies are DTOs
 * serialized with JsonTextUtility before sending.
 */
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using PrideTia.Licenses.Dto;
using PrideTia.Licenses.Exceptions;
using PrideTia.Licenses.Types;
using System.Net;

namespace PrideTia.Licenses;

public class AccountManagementApi
{
    private const string baseApiUrl = "https://api.licensing-service.example/api/v1";

    /// <summary>
    /// Performs the actual HTTP call and decodes the JSON reply into the requested type.
    /// </summary>
    private readonly ScopedOAuthJsonWebRequest _scopedOAuthJsonWebRequest;

    public AccountManagementApi(ScopedOAuthJsonWebRequest scopedOAuthJsonWebRequest)
    {
        this._scopedOAuthJsonWebRequest = scopedOAuthJsonWebRequest;
    }

    public Task<AccountInfoDto> GetAccountInfo()
    {
        return ExecuteRequest<AccountInfoDto>("/account/me", HttpMethod.Get, null);
    }

    public async Task UpsertPurchases(PurchasesDto purchaseDto)
    {
        string json = JsonTextUtility.Encode(purchaseDto);
        // The reply is decoded as AccountInfoDto but discarded, so callers learn only of success
        // or an exception.
        await ExecuteRequest<AccountInfoDto>("/account/me/purchases", HttpMethod.Post, json);
    }

    public Task<SuiteApplicationInfoDto> GetSuiteApplicationInfo(SuiteApplicationType suiteApplicationType)
    {
        // The enum's numeric value forms the path segment, so DallaLin becomes
        // "/account/me/application/1".
        return ExecuteRequest<SuiteApplicationInfoDto>($"/account/me/application/{(int)suiteApplicationType}", HttpMethod.Get, null);
    }

    public Task<bool> GetValidInstallation(string installationId)
    {
        // The installation id is concatenated into the path as given, and the reply body decodes
        // straight to a bool.
        return ExecuteRequest<bool>("/account/me/installation/" + installationId + "/valid", HttpMethod.Get, null);
    }

    public async Task AddInstallation(NewInstallationDto newInstallation)
    {
        string requestData = JsonTextUtility.Encode(newInstallation);
        // object satisfies the new() constraint when the reply content is not needed.
        await ExecuteRequest<object>("/account/me/installation", HttpMethod.Post, requestData);
    }

    public Task RemoveInstallation(string installationId)
    {
        return ExecuteRequest<object>("/account/me/installation/" + installationId, HttpMethod.Delete, null);
    }

    /// <summary>
    /// Shared by every call, and virtual so a subclass can replace the transport. T needs a
    /// parameterless constructor, which bool and object both meet. For example "/account/me" yields
    /// the base URL followed by "/account/me".
    /// </summary>
    protected virtual async Task<T> ExecuteRequest<T>(string param, HttpMethod httpMethod, string requestData) where T : new()
    {
        string url = baseApiUrl + param;
        try
        {
            T returnValue = await _scopedOAuthJsonWebRequest.ExecuteRequest<T>(url, httpMethod, requestData);
            return returnValue;
        }
        catch (OperationCanceledException)
        {
            // Cancellation passes through untouched so callers can tell it apart from server
            // failures.
            throw;
        }
        catch (Exception ex)
        {
            // Other failures become a domain exception when the server sent structured details;
            // otherwise the same exception is rethrown.
            ex = HandleExecuteRequestException(ex);
            throw ex;
        }
    }

    /// <summary>
    /// Only a 400 response whose body decodes to details with a non-null Message is translated, and
    /// Code may still be null. A body that fails to decode is ignored and the original exception is
    /// returned.
    /// </summary>
    private Exception HandleExecuteRequestException(Exception ex)
    {
        if (ex is HttpException httpException && httpException.HasHttpStatusCode(HttpStatusCode.BadRequest))
        {
            ExceptionDetailsDto? exceptionDetails = null;
            try
            {
                exceptionDetails = JsonTextUtility.Decode<ExceptionDetailsDto>(httpException.ResponseContent);
            }
            catch { }

            if (exceptionDetails != null && exceptionDetails.Message != null)
            {
                return new AccountManagementException(exceptionDetails.Code, exceptionDetails.Message);
            }
        }
        return ex;
    }
}
