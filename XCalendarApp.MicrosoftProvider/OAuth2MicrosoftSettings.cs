/*
 * Supplies the OAuth 2.0 settings for Microsoft sign-in: the authorize and token endpoints, this
 * app's client id, no client secret, an out-of-band redirect URI, and the requested scopes.
 * offline_access asks for a refresh token.
 */
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.MicrosoftProvider
{
    public class OAuth2MicrosoftSettings : IOAuth2Settings
    {
        public string SignInBaseUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";

        public string AccessTokenUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/token";
        
        public string ClientId => "YOUR_CLIENT_ID"; 

        public string ClientSecret => null;

        public string RedirectUri => "urn:ietf:wg:oauth:2.0:oob";

        /// <summary>
        /// A new array is created on each read, so callers can't change the shared list.
        /// </summary>
        public string[] Scopes => new string[] {
            "https://outlook.office.com/Calendars.ReadWrite",
            "https://outlook.office.com/Contacts.Read",
            "openid",
            "email",
            "profile",
            "offline_access"
        };
    }
}
