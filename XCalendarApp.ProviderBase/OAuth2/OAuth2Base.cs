/*
 * Abstract base for an OAuth 2 client: subclasses supply endpoints, client credentials and scopes,
 * and this class builds the sign-in URL, exchanges an authorization code for a token and refreshes
 * that token. The token object is shared state: GetAccessToken replaces it, RefreshAccessToken
 * changes it in place and then passes it to the optional onTokenRefresh callback, and
 * GetAccessTokenString and HasRefreshToken read it. Both token requests post a form-encoded body
 * to GetAccessTokenUrl and decode the JSON reply, and the body includes the client secret only
 * when one is defined. A token must be set before refreshing or reading it.
 */
using System;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using XCalendarApp.Common.Json;
using XCalendarApp.Common.Net;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.ProviderBase.OAuth2
{
    public abstract class OAuth2Base : IOAuth2Signin
    {
        protected OAuth2AccessToken mOAuth2AccessToken { get; set; }

        protected CancellationToken mCancellationToken { get; private set;}

        /// <summary>
        /// Called after each successful refresh with the updated token; may be null.
        /// </summary>
        protected OnTokenRefreshDelegate onTokenRefresh;

        protected OAuth2Base(CancellationToken cancellationToken, OAuth2AccessToken oAuth2AccessToken, OnTokenRefreshDelegate onTokenRefresh)
        {
            mCancellationToken = cancellationToken;
            this.mOAuth2AccessToken = oAuth2AccessToken;
            this.onTokenRefresh = onTokenRefresh;
        }


        protected abstract string SignInBaseUrl { get; }

        protected abstract string GetSignInUrl(string scopeString, string username);

        protected abstract string GetAccessTokenUrl { get; }

        protected abstract string ClientId { get; }

        protected abstract string ClientSecret { get; }

        protected abstract string RedirectUri { get; }

        protected abstract string[] Scopes { get; }


        public virtual string ScopesString
        {
            get
            {
                string retVal = "";

                // Joins scopes with single spaces and then URL-encodes the whole string, so
                // {"read","write"} becomes "read+write" because UrlEncode turns spaces into plus
                // signs.
                foreach (string scope in Scopes)
                {
                    if (retVal != "")
                    {
                        retVal += " ";
                    }
                    retVal += scope;
                }
                retVal = WebUtility.UrlEncode(retVal);
                return retVal;
            }
        }

        public virtual string GetSignInUrl(string username)
        {
            return GetSignInUrl(ScopesString, username);
        }

        protected virtual async Task<OAuth2AccessToken> GetAccessToken(string authorizationCode)
        {
            string requestData;
            // Without a client secret, the encoded scope string is sent in place of the secret.
            if (ClientSecret != null)
            {
                requestData = string.Format("client_id={0}&redirect_uri={1}&client_secret={2}&code={3}&grant_type=authorization_code",
                ClientId, RedirectUri, ClientSecret, authorizationCode);
            }
            else
            {
                requestData = string.Format("client_id={0}&redirect_uri={1}&code={2}&grant_type=authorization_code&scope={3}",
                     ClientId, RedirectUri, authorizationCode, ScopesString);
            }

            string responseStr = await JsonHttpWebRequest.Execute(mCancellationToken, XHttpClientRequirements.Default, GetAccessTokenUrl, HttpMethod.Post, "application/x-www-form-urlencoded", requestData);
            // The decoded token replaces the stored one, so later refreshes and reads use it.
            mOAuth2AccessToken = await JsonUtility.DecodeJsonASync<OAuth2AccessToken>(responseStr);
            return mOAuth2AccessToken;
        }

        public abstract Task<OAuth2AccessToken> GetOAuthToken(string url);

        public virtual async Task RefreshAccessToken()
        {
            string s;
            if (ClientSecret != null)
            {
                s = string.Format("client_id={0}&client_secret={1}&refresh_token={2}&grant_type=refresh_token", ClientId, ClientSecret,
                    mOAuth2AccessToken.refresh_token);
            }
            else
            {
                s = string.Format("client_id={0}&refresh_token={1}&grant_type=refresh_token", ClientId, mOAuth2AccessToken.refresh_token);
            }

            // If the request or the decoding fails, the exception propagates before any stored
            // field is changed.
            string responseStr = await JsonHttpWebRequest.Execute(mCancellationToken, XHttpClientRequirements.Default, GetAccessTokenUrl, HttpMethod.Post, "application/x-www-form-urlencoded", s);

            OAuth2AccessToken newToken = await JsonUtility.DecodeJsonASync<OAuth2AccessToken>(responseStr);

            // Each field is overwritten only when the reply supplies it, so a reply without a
            // refresh_token keeps the old one; for expires_in, zero counts as absent.
            if (!string.IsNullOrEmpty(newToken.authentication_token))
            {
                mOAuth2AccessToken.authentication_token = newToken.authentication_token;
            }
            if (!string.IsNullOrEmpty(newToken.access_token))
            {
                mOAuth2AccessToken.access_token = newToken.access_token;
            }
            if (newToken.expires_in != 0)
            {
                mOAuth2AccessToken.expires_in = newToken.expires_in;
            }
            if (!string.IsNullOrEmpty(newToken.refresh_token))
            {
                mOAuth2AccessToken.refresh_token = newToken.refresh_token;
            }
            if (!string.IsNullOrEmpty(newToken.scope))
            {
                mOAuth2AccessToken.scope = newToken.scope;
            }
            if (!string.IsNullOrEmpty(newToken.token_type))
            {
                mOAuth2AccessToken.token_type = newToken.token_type;
            }
            if (!string.IsNullOrEmpty(newToken.id_token))
            {
                mOAuth2AccessToken.id_token = newToken.id_token;
            }
            // The callback receives the merged stored token, not the raw reply.
            if (onTokenRefresh != null)
            {
                onTokenRefresh(mOAuth2AccessToken);
            }
        }

        public string GetAccessTokenString()
        {
            // Returns the stored access token string without checking its expiry.
            return mOAuth2AccessToken.access_token;
        }

        public bool HasRefreshToken
        {
            // Both null and empty count as having no refresh token.
            get { return !string.IsNullOrEmpty(mOAuth2AccessToken.refresh_token); }
        }

        public delegate void OnTokenRefreshDelegate(OAuth2AccessToken newToken);
    }

}
