/*
 * Runs the OAuth 2.0 authorization-code sign-in against Microsoft's endpoints. It builds the
 * authorize URL from the settings passed to the base class, reads the query string of the redirect
 * URL the user lands on, and hands the code to the base class's GetAccessToken to get tokens.
 */
using System.Net;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Web;

namespace XCalendarApp.MicrosoftProvider
{
    public class OAuth2MicrosoftSignin : OAuth2SigninBase
    {
        private const string ACCESS_TOKEN = "code";
        private const string ERROR_KEY = "error";
        private const string ERROR_DESCRIPTION = "error_description";

        public OAuth2MicrosoftSignin(OAuth2MicrosoftSettings oAuth2SettingsMicrosoft, SingleWebRequest singleWebRequest) : base(oAuth2SettingsMicrosoft, singleWebRequest) { }

        protected override string GetSignInUrl(string scopeString, string username)
        {
            // response_mode=query puts the code or error into the redirect URL's query string,
            // where GetOAuthToken reads it. prompt=login makes the user enter credentials again
            // even when a session exists.
            var url = $"{SignInBaseUrl}?client_id={ClientId}&response_type=code&redirect_uri={WebUtility.UrlEncode(RedirectUri)}&response_mode=query&scope={scopeString}&prompt=login";

            if (!string.IsNullOrEmpty(username))
            {
                // login_hint is added only when a username is given, so the sign-in form can start
                // with it filled in.
                url += "&login_hint=" + WebUtility.UrlEncode(username);
            }

            return url;
        }

        public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            var urlParam = new UrlParam(url);

            // The "code" key is checked before "error", so a URL that has neither returns null
            // instead of throwing.
            if (urlParam.Contains(ACCESS_TOKEN))
            {
                var code = urlParam.Get(ACCESS_TOKEN);
                Logger.LogDebug(Module.Account, "Authorization code received");
                var result = await GetAccessToken(code);
                return result;
            }
            else if (urlParam.Contains(ERROR_KEY))
            {
                var error = urlParam.Get(ERROR_KEY);
                // The service's error description becomes the exception message, and the short
                // error code is passed along with it.
                throw new OAuthConnectException(urlParam.Get(ERROR_DESCRIPTION), error);
            }

            return null;
        }
    }
}
