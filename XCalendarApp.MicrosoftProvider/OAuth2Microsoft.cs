/*
 * Implements a Microsoft OAuth 2.0 authorization-code sign-in. GetSignInUrl builds the authorize
 * URL; the redirect URL that comes back is given to GetOAuthToken, which either exchanges the code
 * through the base class's GetAccessToken or throws on an error reply. GetOpenID reads the
 * id_token from the base class's mOAuth2AccessToken and decodes it into an OpenID.
 */
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Authorization;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.MicrosoftProvider.ProviderTypes;

namespace XCalendarApp.MicrosoftProvider
{
    public class OAuth2Microsoft : ProviderBase.OAuth2.OAuth2Base
    {
        #region Constant

        /// <summary>
        /// Query key read from the redirect URL; its value is the authorization code that
        /// GetAccessToken exchanges.
        /// </summary>
        const string ACCESS_TOKEN = "code";
        const string ERROR_KEY = "error";
        const string ERROR_DESCRIPTION = "error_description";
        #endregion

        #region Properties

        protected override string SignInBaseUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/authorize";

        protected override string GetAccessTokenUrl => "https://login.microsoftonline.com/common/oauth2/v2.0/token";

        protected override string ClientId => "YOUR_CLIENT_ID";

        protected override string ClientSecret => null;

        protected override string RedirectUri => "urn:ietf:wg:oauth:2.0:oob";

        protected override string[] Scopes => new[] { @"https://outlook.office.com/Calendars.ReadWrite", @"https://outlook.office.com/Contacts.Read", "openid", "email", "profile", "offline_access" };
        #endregion

        #region Constructors
        /// <summary>
        /// Starts with no token and no refresh callback, so GetOpenID returns null until
        /// mOAuth2AccessToken is set.
        /// </summary>
        public OAuth2Microsoft() : base(CancellationToken.None, null, null)
        {

        }

        public OAuth2Microsoft(CancellationToken cancellationToken,
            OAuth2AccessToken oAuth2AccessToken, OnTokenRefreshDelegate onTokenRefresh) : 
            base(cancellationToken, oAuth2AccessToken, onTokenRefresh)
        {

        }
        #endregion

        #region Method
        protected override string GetSignInUrl(string scopeString, string username)
        {
            // Only RedirectUri and username are URL-encoded; scopeString goes in exactly as the
            // caller passes it, and prompt=login makes the user enter credentials again.
            var authUrl = $"{SignInBaseUrl}?client_id={ClientId}&response_type=code&redirect_uri={WebUtility.UrlEncode(RedirectUri)}&response_mode=query&scope={scopeString}&prompt=login";

            // A null or empty username adds no login_hint, so the URL ends at prompt=login.
            if (!string.IsNullOrEmpty(username))
            {
                authUrl += "&login_hint=" + WebUtility.UrlEncode(username);
            }

            return authUrl;
        }


        public async override Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            var urlParam = new UrlParam(url);
            // The code key is checked first, so a URL carrying both code and error is treated as a
            // success.
            if (urlParam.Contains(ACCESS_TOKEN))
            {
                var authoriztionCode = urlParam.Get(ACCESS_TOKEN);
                Logger.LogDebug(Module.Account, "Authorization code received");
                return await GetAccessToken(authoriztionCode);
            }
            else if (urlParam.Contains(ERROR_KEY))
            {
                var error = urlParam.Get(ERROR_KEY);
                throw new ProviderBase.Exceptions.AccountOAuthConnectException(urlParam.Get(ERROR_DESCRIPTION), error);
            }

            // A URL with neither key, such as one without a query string, yields null rather than
            // an exception.
            return null;
        }

        public OpenID GetOpenID()
        {
            if (mOAuth2AccessToken == null)
                return null;
            var id = mOAuth2AccessToken.id_token;
            if (id == null)
                return null;

            // The id_token is a JSON Web Token; only its payload is decoded into OpenID.
            return JsonWebToken<OpenID>.GetPayLoad(id);
        }
        #endregion
    }
}
