/*
 * Configures the shared OAuth2 base flow for Google accounts with calendar and CardDAV scopes. It
 * builds the sign-in address and turns the redirect URL received after sign-in into an access
 * token. GetOAuthToken reads the authorization code from that URL and hands it to the base class's
 * GetAccessToken for exchange, so the sign-in URL from GetSignInUrl has to be visited first.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Logging;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.ProviderBase.Exceptions;

namespace XCalendarApp.CalDavProvider.Google
{
    public class OAuth2Google : ProviderBase.OAuth2.OAuth2Base
    {
        private const string ACCESS_TOKEN = "code=";
        private const string ACCESS_ERROR = "error=";

        protected override string SignInBaseUrl => @"https://accounts.google.com/o/oauth2/auth";
        protected override string GetAccessTokenUrl => @"https://accounts.google.com/o/oauth2/token ";
        protected override string ClientId => "YOUR_GOOGLE_CLIENT_ID.apps.googleusercontent.com";
        protected override string ClientSecret => null;
        protected override string RedirectUri => "biz.branelin.dallalin:/oauth2redirect";
        protected override string[] Scopes => new[]
        {
            "https://www.googleapis.com/auth/calendar",
            "https://www.googleapis.com/auth/calendar.readonly",
            "https://www.googleapis.com/auth/carddav"
        };

        /// <summary>
        /// Starts with no stored token and no refresh callback, and with cancellation disabled.
        /// </summary>
        public OAuth2Google() : base(CancellationToken.None, null, null)
        {
        }

        public OAuth2Google(CancellationToken cancellationToken, OAuth2AccessToken oAuth2AccessToken, OnTokenRefreshDelegate onTokenRefresh)
            : base(cancellationToken, oAuth2AccessToken, onTokenRefresh)
        {
        }

        protected override string GetSignInUrl(string scopeString, string username)
        {
            // Requests an authorization code with access_type=offline. login_hint is added,
            // URL-encoded, only when a username is given.
            var retVal = string.Format("{0}?client_id={1}&scope={2}&response_type=code&redirect_uri={3}&access_type=offline",
                SignInBaseUrl, ClientId, scopeString, RedirectUri);
            if (!string.IsNullOrEmpty(username))
            {
                retVal += "&login_hint=" + WebUtility.UrlEncode(username);
            }
            return retVal;
        }

        public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            // The code branch wins when a URL contains both code= and error=.
            if (url.Contains(ACCESS_TOKEN))
            {
                // Takes everything after the first "code=" up to the next parameter, the fragment or
                // the end of the URL.
                var accessCode = url.Substring(url.IndexOf(ACCESS_TOKEN) + ACCESS_TOKEN.Length);
                // For redirect?code=abc&scope=x this cuts the code down to abc; with no following
                // & or # the whole remainder is kept.
                var codeEnd = accessCode.IndexOfAny(new[] { '&', '#' });
                if (codeEnd >= 0)
                {
                    accessCode = accessCode.Substring(0, codeEnd);
                }
                Logger.LogDebug(Common.Logging.Module.CalDavGoogle, "Authorization code received");

                return await GetAccessToken(accessCode);
            }

            if (url.Contains(ACCESS_ERROR))
            {
                // The exception message is everything after the first error=, including any later
                // parameters.
                throw new AccountOAuthConnectException(url.Substring(url.IndexOf(ACCESS_ERROR) + ACCESS_ERROR.Length));
            }

            // Null means the URL carries neither a code nor an error marker.
            return null;
        }
    }
}
