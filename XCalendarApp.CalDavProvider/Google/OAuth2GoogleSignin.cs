/*
 * Builds the sign-in URL and turns the redirect URL into an access token. GetSignInUrl asks for an
 * authorization code with offline access and adds a login hint when a username is given.
 * GetOAuthToken handles the redirect in one of three ways. It extracts the code and exchanges it
 * through the base's GetAccessToken, or throws on an error parameter, or returns null.
 */
using System;
using System.Threading.Tasks;
using BraneLin.Apps.Common.OAuth;
using System.Net;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Logging;

namespace XCalendarApp.CalDavProvider.Google;

public class OAuth2GoogleSignin : OAuth2SigninBase
{
    private const string ACCESS_TOKEN = "code=";
    private const string ACCESS_ERROR = "error=";

    public OAuth2GoogleSignin(OAuth2GoogleSettings oAuth2GoogleSettings, SingleWebRequest singleWebRequest) : base(oAuth2GoogleSettings, singleWebRequest)
    {
    }

    protected override string GetSignInUrl(string scopeString, string? username)
    {
        string url = string.Format("{0}?client_id={1}&scope={2}&response_type=code&redirect_uri={3}&access_type=offline",
            this.SignInBaseUrl, this.ClientId, scopeString, this.RedirectUri);

        // The username is URL-encoded; a null or empty username adds no hint.
        if (!string.IsNullOrEmpty(username)) {
            url += "&login_hint=" + WebUtility.UrlEncode(username);
        }

        return url;
    }

    public override async Task<OAuth2AccessToken?> GetOAuthToken(string url)
    {
        // The code is checked before the error, so a URL that contains both is treated as a
        // success.
        if (url.Contains(ACCESS_TOKEN))
        {
            // Takes the text after the first "code=" up to the next parameter, if any.
            string authorizationCode = url.Substring(url.IndexOf(ACCESS_TOKEN, StringComparison.Ordinal) + ACCESS_TOKEN.Length);
            // Example: for "cb?code=abc&scope=x" the remainder "abc&scope=x" is cut at '&', giving
            // "abc"; with no '&' the whole remainder is kept.
            int codeEnd = authorizationCode.IndexOf('&');
            if (codeEnd >= 0)
            {
                authorizationCode = authorizationCode.Substring(0, codeEnd);
            }
            Logger.LogDebug(BraneLin.Apps.Common.Logging.Module.Account, "Authorization code received");

            return await GetAccessToken(authorizationCode);
        }

        if (url.Contains(ACCESS_ERROR))
        {
            // Everything after "error=", including any later parameters, becomes the exception
            // message.
            throw new OAuthConnectException(url.Substring(url.IndexOf(ACCESS_ERROR, StringComparison.Ordinal) + ACCESS_ERROR.Length));
        }

        // Returns null when the URL contains neither parameter.
        return null;
    }
}
