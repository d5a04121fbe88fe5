/*
 * Fixed OAuth 2.0 settings for the Microsoft identity platform's common v2.0 endpoints, which
 * accept both personal and work or school accounts.
 */
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.MicrosoftGraphProvider;

public class OAuth2MicrosoftSettings : IOAuth2Settings
{
    public string SignInBaseUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";
    public string AccessTokenUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/token";

    public string ClientId => "YOUR_CLIENT_ID";
    public string? ClientSecret => null; //This is a public client!

    public string RedirectUri => "biz.branelin.dallalin://oauth2redirect";

    /// <summary>
    /// offline_access asks for a refresh token; openid, email and profile add the ID token and its
    /// user claims.
    /// </summary>
    public string[] Scopes => [
        "Calendars.ReadWrite",
        "Calendars.ReadWrite.Shared",
        "Contacts.Read",
        "Contacts.Read.Shared",
        "User.Read",
        "openid",
        "email",
        "profile",
        "offline_access"
    ];
}
