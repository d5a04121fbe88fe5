/*
 * Builds the Facebook sign-in URL and reads its result for the shared OAuth2 base class.
 * GetSignInUrl asks the dialog to return the token directly in the redirect URL. GetOAuthToken
 * then reads that redirect URL, so no code-for-token exchange takes place. The constructors pass a
 * cancellation token and an optional existing token to the base class.
 */
using System;
using System.Linq;
using System.Threading;
 using System.Threading.Tasks;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Web;
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.ProviderBase.Exceptions;
using XCalendarApp.ProviderBase.OAuth2;

namespace XCalendarApp.FacebookProvider
{
    public class OAuth2Facebook : OAuth2Base
    {
        /// <summary>
        /// Names of the parameters read from the redirect URL by GetOAuthToken.
        /// </summary>
        const string ACCESS_TOKEN = "access_token";
        const string EXPIRES_IN = "expires_in";
        const string ERROR_KEY = "error";
        const string ERROR_DESCRIPTION = "error_description";

        protected override string SignInBaseUrl
        {
            get
            {
                return "https://www.facebook.com/dialog/oauth";
            }
        }

        protected override string GetAccessTokenUrl
        {
            get
            {
                throw ExceptionCreator.CreateNotImplementedException("GetAccessTokenUrl");
            }
        }

        protected override string ClientId
        {
            get
            {
                return "YOUR_FACEBOOK_CLIENT_ID";
            }
        }

        protected override string ClientSecret
        {
            get
            {
                return "YOUR_FACEBOOK_CLIENT_SECRET";
            }
        }

        protected override string RedirectUri
        {
            get
            {
                return "https://www.facebook.com/connect/login_success.html";
            }
        }

        protected override string[] Scopes
        {
            get
            {
                return new[]
                {
                    "email", 
                    "user_events", 
                };
            }
        }

        /// <summary>
        /// Starts with no cancellation and no existing access token.
        /// </summary>
        public OAuth2Facebook()
            : this(CancellationToken.None, null)
        {
        }

        public OAuth2Facebook(CancellationToken cancellationToken, OAuth2AccessToken oAuth2AccessToken)
            : base(cancellationToken, oAuth2AccessToken, null)
        {
        }

        protected override string GetSignInUrl(string scopeString, string username)
        {
            // response_type=token asks for the access token in the redirect instead of an
            // authorization code. The username argument is not used, and scopeString is inserted
            // exactly as given.
            return string.Format("{0}?client_id={1}&scope={2}&response_type=token&redirect_uri={3}",
                SignInBaseUrl,
                ClientId,
                scopeString,
                RedirectUri);
        }

        /// <summary>
        /// The redirect URL has three possible outcomes: it yields a token, it throws on an error
        /// parameter, or it returns null.
        /// </summary>
        public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
        {
            var urlParam = new UrlParam(url);
            if (urlParam.Contains(ACCESS_TOKEN))
            {
                var accessToken = urlParam.Get(ACCESS_TOKEN);
                // A missing expires_in leaves the lifetime at 0, and so does an unparsable one.
                // For example, expires_in=abc makes TryParse fail and output 0.
                int expiresIn = default(int);
                if (urlParam.Contains(EXPIRES_IN))
                {
                    int.TryParse(urlParam.Get(EXPIRES_IN), out expiresIn);
                }
                Logger.LogDebug(Module.Account, "Access token received, expires in: " + expiresIn);
                return new OAuth2AccessToken
                {
                    access_token = accessToken,
                    expires_in = expiresIn,
                };
            }
            else if (urlParam.Contains(ERROR_KEY))
            {
                var error = urlParam.Get(ERROR_KEY);
                // The error parameter and its description become the exception's arguments, so
                // callers see why sign-in failed.
                throw new AccountOAuthConnectException(urlParam.Get(ERROR_DESCRIPTION), error);
            }
            // Callers receive null when the URL carries neither a token nor an error parameter.
            return null;
        }
    }
}
