/*
 * Persists the license server's access and refresh tokens as two app settings and exposes them as
 * an OAuth2AccessToken. Get builds a new object from the stored values on every read, so changes
 * made to the returned object are not saved. StoreRefreshedToken writes both values synchronously
 * and returns a completed task, and missing settings read back as empty strings.
 */
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Settings;
using PrideTia.Licenses.Dto;

namespace PrideTia.Licenses;

public class OAuthLicenseServerTokenStorage : IOAuthTokenStorage
{
    const string AccountManagementAccessTokenKey = "AccountManagementAccessToken";
    const string AccountManagementRefreshTokenKey = "AccountManagementRefreshToken";

    private readonly IAppSettings _appSettings;

    private string AccessToken
    {
        get => _appSettings.GetSetting(AccountManagementAccessTokenKey, "")!;
        set => _appSettings.SetSetting(AccountManagementAccessTokenKey, value);
    }

    private string RefreshToken
    {
        get => _appSettings.GetSetting(AccountManagementRefreshTokenKey, "")!;
        set => _appSettings.SetSetting(AccountManagementRefreshTokenKey, value);
    }

    public OAuthLicenseServerTokenStorage(IAppSettings appSettings)
    {
        _appSettings = appSettings;
    }

    public OAuth2AccessToken Get => new OAuth2AccessToken()
    {
        access_token = AccessToken,
        refresh_token = RefreshToken
    };

    public Task StoreRefreshedToken(OAuth2AccessToken oAuth2AccessToken)
    {
        AccessToken = oAuth2AccessToken.access_token;
        RefreshToken = oAuth2AccessToken.refresh_token;

        return Task.CompletedTask;
    }
}
