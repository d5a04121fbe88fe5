/*
 * Holds the fixed OAuth 2 configuration for Google sign-in: the authorization and token endpoints,
 * client id, redirect URI and requested scopes. OAuth2GoogleSignin receives this object through
 * its constructor. The calendar and contacts scope strings are public constants so other code can
 * refer to them.
 */
namespace XCalendarApp.GoogleProvider {
  using BraneLin.Apps.Common.OAuth;

  public class OAuth2GoogleSettings : IOAuth2Settings {

    public string SignInBaseUrl => "https://accounts.google.com/o/oauth2/auth";
    public string AccessTokenUrl => "https://accounts.google.com/o/oauth2/token";
    public string ClientId => "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
    /// <summary>
    /// No client secret is supplied; the sign-in that uses these settings derives from a PKCE base.
    /// </summary>
    public string? ClientSecret => null;
    public string RedirectUri => "example.calendarapp:/oauth2redirect";
    public const string CalendarScope = "https://www.googleapis.com/auth/calendar";
    public const string ContactsScope = "https://www.googleapis.com/auth/contacts";

    /// <summary>
    /// A new array is built on every read. It asks for calendar access, basic profile and email for
    /// the signed-in user, and contacts.
    /// </summary>
    public string[] Scopes => new[]{ //Contacts incl. url: https://developers.google.com/people/v1/contacts
      CalendarScope,
      "https://www.googleapis.com/auth/userinfo.profile",//to get profile photo , url: https://developers.google.com/identity/protocols/googlescopes#oauth2v2
      "https://www.googleapis.com/auth/userinfo.email",//to get email, url: https://developers.google.com/identity/protocols/googlescopes#oauth2v2
      ContactsScope
    };
  }
}
