using System.Net;
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;

namespace BraneLin.Apps.Common.OAuth;

/// <summary>
/// Gives out the token of the scope's token storage and refreshes it at the token endpoint of the
/// scope's OAuth settings (RFC 6749 section 6).
/// </summary>
public class OAuthTokenService(IContextAccessor<IOAuthTokenStorage> tokenStorageAccessor,
    IContextAccessor<IOAuth2Settings> oAuth2SettingsAccessor,
    IContextAccessor<ICancellationContext> cancellationContextAccessor,
    SingleWebRequest singleWebRequest) : IOAuthTokenService
{
    public string GetAccessTokenString()
    {
        return tokenStorageAccessor.Value.Get.access_token;
    }

    public bool HasRefreshToken => !string.IsNullOrEmpty(tokenStorageAccessor.Value.Get.refresh_token);

    public string[] GetScopes()
    {
        return oAuth2SettingsAccessor.Value.Scopes;
    }

    /// <summary>
    /// Fields the token response leaves out or empty keep their old values, so a reply without a
    /// new refresh_token keeps the old one. The merged token goes to the storage. Any failure but
    /// cancellation is thrown as RefreshTokenException.
    /// </summary>
    public async Task RefreshAccessToken()
    {
        var tokenStorage = tokenStorageAccessor.Value;
        var settings = oAuth2SettingsAccessor.Value;
        try
        {
            var oldToken = tokenStorage.Get;
            var requestData = $"grant_type=refresh_token&refresh_token={WebUtility.UrlEncode(oldToken.refresh_token)}&client_id={WebUtility.UrlEncode(settings.ClientId)}";
            if (settings.ClientSecret != null)
            {
                requestData += $"&client_secret={WebUtility.UrlEncode(settings.ClientSecret)}";
            }

            var responseContent = await singleWebRequest.Post(settings.AccessTokenUrl, requestData, "application/x-www-form-urlencoded",
                cancellationToken: cancellationContextAccessor.Value.CancellationToken);
            var newToken = JsonTextUtility.Decode<OAuth2AccessToken>(responseContent);

            var refreshedToken = new OAuth2AccessToken
            {
                token_type = string.IsNullOrEmpty(newToken.token_type) ? oldToken.token_type : newToken.token_type,
                expires_in = newToken.expires_in != 0 ? newToken.expires_in : oldToken.expires_in,
                scope = string.IsNullOrEmpty(newToken.scope) ? oldToken.scope : newToken.scope,
                access_token = string.IsNullOrEmpty(newToken.access_token) ? oldToken.access_token : newToken.access_token,
                id_token = string.IsNullOrEmpty(newToken.id_token) ? oldToken.id_token : newToken.id_token,
                refresh_token = string.IsNullOrEmpty(newToken.refresh_token) ? oldToken.refresh_token : newToken.refresh_token,
                authentication_token = string.IsNullOrEmpty(newToken.authentication_token) ? oldToken.authentication_token : newToken.authentication_token
            };

            await tokenStorage.StoreRefreshedToken(refreshedToken);
        }
        catch (OperationCanceledException)
        {
            throw;
        }
        catch (Exception ex)
        {
            throw new RefreshTokenException("Error refreshing the access token: " + ex.Message, ex);
        }
    }
}
