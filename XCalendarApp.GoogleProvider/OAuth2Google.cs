/*
 * Builds Google sign-in URLs and turns the redirect URL that comes back into an access token,
 * supplying endpoint, client and scope settings to the shared OAuth2 base class. GetOAuthToken
 * reads the redirect's query: an authorization code is exchanged through the base class's
 * GetAccessToken, an error raises an exception, and anything else yields null.
 */
using System;
using XCalendarApp.ProviderBase.OAuth2;
using System.Threading.Tasks;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.ProviderBase.Exceptions;
using System.Threading;
using System.Net;

namespace XCalendarApp.GoogleProvider
{
    public class OAuth2Google : OAuth2Base
    {
        /// <summary>
        /// Query key for the authorization code, not for the token itself.
        /// </summary>
        private const string ACCESS_TOKEN = "code";
        private const string ERROR_KEY = "error";
        private const string ERROR_DESCRIPTION = "error_description";

        protected override string SignInBaseUrl => "https://accounts.google.com/o/oauth2/auth";
        protected override string GetAccessTokenUrl => "https://accounts.google.com/o/oauth2/token";
        protected override string ClientId => "YOUR_GOOGLE_OAUTH_CLIENT_ID";
        protected override string ClientSecret => null;
        protected override string RedirectUri => "example.sampleapp:/oauth2redirect";

        protected override string[] Scopes => new string[]{
            "https://www.googleapis.com/auth/calendar",
            "https://www.googleapis.com/auth/userinfo.profile",
            "https://www.googleapis.com/auth/userinfo.email",
            "https://www.googleapis.com/auth/contacts"
        };

        /// <summary>
        /// Starts with no cancellation, no stored token and no refresh callback.
        /// </summary>
        public OAuth2Google() : this(CancellationToken.None, null, null) { }
        public OAuth2Google(CancellationToken cancellationToken, OAuth2AccessToken oAuth2AccessToken, OnTokenRefreshDelegate onTokenRefresh) : base(cancellationToken, oAuth2AccessToken, onTokenRefresh) { }

        protected override string GetSignInUrl(string scopeString, string username)
        {
            // The scope string is inserted unencoded, unlike the redirect URI; access_type=offline
            // asks Google to also return a refresh token.
            var url = $"{SignInBaseUrl}?client_id={ClientId}&scope={scopeString}&response_type=code&redirect_uri={WebUtility.UrlEncode(RedirectUri)}&access_type=offline";
            if (!string.IsNullOrEmpty(username))
            {
                // Skipped when username is null or empty.
                url += $"&login_hint={WebUtility.UrlEncode(username)}";
            }
            return url;
        }

        public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            var urlParam = new UrlParam(url);
            // The code is checked before the error key, so a URL carrying both is treated as
            // success.
            if (urlParam.Contains(ACCESS_TOKEN))
            {
                var code = urlParam.Get(ACCESS_TOKEN);
                Logger.LogDebug(Module.Account, "Authorization code received");
                return await GetAccessToken(code);
            }

            if (urlParam.Contains(ERROR_KEY))
            {
                var error = urlParam.Get(ERROR_KEY);
                throw new AccountOAuthConnectException(urlParam.Get(ERROR_DESCRIPTION), error);
            }

            // Reached when the query has neither key, such as a redirect without parameters.
            return null;
        }
    }
}
