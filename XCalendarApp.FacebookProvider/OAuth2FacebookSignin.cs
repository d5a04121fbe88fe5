/*
 * Runs Facebook's token-in-redirect sign-in. The sign-in URL asks for response_type=token. The URL
 * of the page the dialog redirects to is then parsed for either an access token or an error.
 * Client id, dialog URL and redirect page come from OAuth2FacebookSettings through the base class.
 */
using System;
using System.Globalization;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Web;
using BraneLin.Apps.Common.Net.Types;

namespace XCalendarApp.FacebookProvider
{
	public class OAuth2FacebookSignin : OAuth2SigninBase
	{
		private const string ACCESS_TOKEN = "access_token";
		private const string EXPIRES_IN = "expires_in";
		private const string ERROR_KEY = "error";
		private const string ERROR_DESCRIPTION = "error_description";

		public OAuth2FacebookSignin(OAuth2FacebookSettings oAuth2FacebookSettings, SingleWebRequest singleWebRequest) : base(oAuth2FacebookSettings, singleWebRequest)
		{

		}

		protected override string GetSignInUrl(string scopeString, string username)
		{
			// The scope string is inserted as given, and username is not used.
			string signInUrl = string.Format("{0}?client_id={1}&scope={2}&response_type=token&redirect_uri={3}", SignInBaseUrl, ClientId, scopeString, RedirectUri);

			return signInUrl;
		}


		public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
		{
			UrlParam param = new UrlParam(url);

			if (param.Contains(ACCESS_TOKEN))
			{

				string access_token = param.Get(ACCESS_TOKEN);
				// If expires_in is missing or does not parse, TryParse leaves it at 0, and the
				// token is still returned.
				int expires_in = 0;

				if (param.Contains(EXPIRES_IN))
				{
					int.TryParse(param.Get(EXPIRES_IN), CultureInfo.InvariantCulture, out expires_in);
				}

				Logger.LogDebug(Module.Account, "Access token received, expires in: " + expires_in);


				return new OAuth2AccessToken()
				{
					access_token = access_token,
					expires_in = expires_in
				};
			}

			// Otherwise error
			else if (param.Contains(ERROR_KEY))
			{
				string errorKey = param.Get(ERROR_KEY);

				// The description may be absent from the URL; the error key is passed on as the
				// code.
				throw new OAuthConnectException(param.Get(ERROR_DESCRIPTION), errorKey);
			}

			// A URL that has neither an access_token nor an error key yields null instead of an
			// exception.
			return null;
		}
	}
}
