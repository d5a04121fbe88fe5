using System;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.CalDavProvider.Google;

/// <summary>
/// OAuth2 endpoints, client registration and scopes for Google sign-in.
/// </summary>
public class OAuth2GoogleSettings : IOAuth2Settings
{
    public string SignInBaseUrl => "https://accounts.google.com/o/oauth2/auth";

    public string AccessTokenUrl => "https://accounts.google.com/o/oauth2/token ";

    /// <summary>
    /// Client Id from Google Console
    /// </summary>
    public string? ClientId => "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";

    /// <summary>
    /// Should be null for Mobile apps according to https://tools.ietf.org/html/rfc8252#appendix-B.2.1
    /// "The authorization server will typically not associate any confidential client secret with the application (e.g.,client_secret parameter in a request to exchange the  authorization code for tokens). If a client secret is included (by a third party SDK or culture of the developer community), authorization servers SHOULD NOT rely on a public client secret for native apps. "
    /// </summary>
    public string? ClientSecret => null;

    /// <summary>
    /// Must match the redirect registered for the client, or the authorization response is not
    /// returned to the app.
    /// </summary>
    public string RedirectUri => "biz.branelin.dallalin:/oauth2redirect";

    /// <summary>
    /// A new array is built on each access; the scopes cover read and write calendar access and
    /// contacts.
    /// </summary>
    public string[] Scopes => new string[]
    {
        "https://www.googleapis.com/auth/calendar",
        "https://www.googleapis.com/auth/calendar.readonly",
        "https://www.googleapis.com/auth/carddav"
    };
}
