/*
 * Supplies the license server's fixed OAuth endpoints, client id and scopes, with no client
 * secret. The redirect URI uses the app's own URI scheme so the browser hands the response back to
 * the app, and offline_access asks for a refresh token.
 */
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.OAuth;

namespace PrideTia.Licenses;

public class OAuth2LicenseServerSettings : IOAuth2Settings
{
    private readonly IApplicationInfo _applicationInfo;

    public OAuth2LicenseServerSettings(IApplicationInfo applicationInfo)
    {
        _applicationInfo = applicationInfo;
    }

    public string SignInBaseUrl => "https://identity.licensing-service.example/connect/authorize";
    public string AccessTokenUrl => "https://identity.licensing-service.example/connect/token";
    public string ClientId => "YOUR_CLIENT_ID";
    public string? ClientSecret => null;

    public string RedirectUri => _applicationInfo.AppUriScheme + ":/oauth2-account-redirect";

    public string[] Scopes => ["accountmanagement", "offline_access"];
}
