using System.Net;
using System.Threading.Tasks;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;

namespace XCalendarApp.MicrosoftGraphProvider
{
    /// <summary>
    /// Microsoft Identity Platform using OAuth2
    /// Reference: https://docs.microsoft.com/en-us/graph/auth-v2-user
    /// </summary>
    public class OAuth2Microsoft : OAuth2Base
    {
        /// <summary>
        /// To request access by means of an authorization code grant, you'll need to request an oauth2/v2.0/authorize.
        /// This request is equivalent to the first leg of the three-legged flow in the v1.0 endpoint, 
        /// except that it is a simple interaction only consisting of a redirect. Thus, 
        /// everything can occur in the browser rather than needing to execute a server callout and pass the results back.
        /// </summary>
        protected override string SignInBaseUrl
        {
            get
            {
                return "https://login.microsoftonline.com/common/oauth2/v2.0/authorize"; // Azure app/work/school accounts
            }
        }

        protected override string GetAccessTokenUrl
        {
            get
            {
                return "https://login.microsoftonline.com/common/oauth2/v2.0/token"; // Azure app/work/school accounts
            }
        }

        protected override string ClientId
        {
            get
            {
                return "YOUR_CLIENT_ID";
            }
        }

        protected override string ClientSecret
        {
            get
            {
                return null; // No client secret
            }
        }

        protected override string RedirectUri
        {
            get
            {
                return "app.example.calendar://oauth2redirect";
            }
        }

        protected override string[] Scopes
        {
            get
            {
                return new string[] {
                    "Calendars.ReadWrite",
                    "Calendars.ReadWrite.Shared", // For subscribed calendars
                    "Contacts.Read",
                    "Contacts.Read.Shared",
                    "User.Read",
                    "openid",
                    "email",
                    "profile",
                    "offline_access"
                };
            }
        }

        /// <summary>
        /// This is the query key of the authorization code, not of an access token; the code is
        /// exchanged for a token afterwards.
        /// </summary>
        private const string ACCESS_TOKEN = "code";
        private const string ERROR_KEY = "error";
        private const string ERROR_DESCRIPTION = "error_description";

        /// <summary>
        /// Starts with no stored token and no refresh callback, which suits a fresh interactive
        /// sign-in.
        /// </summary>
        public OAuth2Microsoft() : base(System.Threading.CancellationToken.None, null, null)
        {
        }

        public OAuth2Microsoft(System.Threading.CancellationToken cancellationToken, OAuth2AccessToken oAuth2AccessToken, OnTokenRefreshDelegate onTokenRefresh) : base(cancellationToken, oAuth2AccessToken, onTokenRefresh)
        {
        }

        protected override string GetSignInUrl(string scopeString, string username)
        {
            // The redirect URI is URL-encoded here but scopeString is inserted as given, so the
            // caller must pass scopes already joined and encoded. The "common" tenant path accepts
            // both personal and work or school accounts.
            string url = $"{SignInBaseUrl}?client_id={ClientId}&response_type=code&redirect_uri={WebUtility.UrlEncode(RedirectUri)}"
                + $"&response_mode=query&scope={scopeString}&prompt=login";

            // prompt=login is always sent, so the sign-in page asks for credentials even with a
            // hint; login_hint only pre-fills the account name.
            if (!string.IsNullOrEmpty(username)) // (prompt_login=login will override)
            {
                url += $"&login_hint={WebUtility.UrlEncode(username)}";
            }

            return url;
        }

        public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            UrlParam param = new UrlParam(url);
            // The authorization code is checked before the error key, so a redirect carrying both
            // is treated as a success.
            if (param.Contains(ACCESS_TOKEN))
            {
                string code = param.Get(ACCESS_TOKEN);
                Logger.LogDebug(Module.Account, "Authorization code received");
                return await GetAccessToken(code);
            }
            else if (param.Contains(ERROR_KEY))
            {
                string error = param.Get(ERROR_KEY);
                // The error code and its description go into the exception; the description may be
                // null when the redirect omits it.
                throw new AccountOAuthConnectException(param.Get(ERROR_DESCRIPTION), error);
            }

            // A redirect with neither a code nor an error returns null rather than throwing, so
            // callers must handle a null token.
            return null;
        }
    }
}
