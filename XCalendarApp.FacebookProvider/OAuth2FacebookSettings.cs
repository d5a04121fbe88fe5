/*
 * Fixed OAuth 2 settings for Facebook sign-in: the dialog URL, the client id and secret, the
 * redirect page and the requested scopes.
 */
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.OAuth;
namespace XCalendarApp.FacebookProvider
{
	public class OAuth2FacebookSettings : IOAuth2Settings
	{

		public string SignInBaseUrl
		{
			get
			{
				return "https://www.facebook.com/dialog/oauth";
			}
		}



		public string AccessTokenUrl
		{
			get
			{
				// Reading this property throws, because OAuth2FacebookSignin reads the token
				// directly from the redirect URL.
				throw ExceptionCreator.CreateNotImplementedException();
			}
		}

		public string ClientId
		{
			get
			{
				return "YOUR_FACEBOOK_APP_ID";
			}
		}

		public string ClientSecret
		{
			get
			{
				return "YOUR_FACEBOOK_APP_SECRET";
			}
		}

		public string RedirectUri
		{
			get
			{
				return "https://www.facebook.com/connect/login_success.html";
			}
		}

		public string[] Scopes
		{
			get
			{
				// GetCurrentUser requests fields=email and GetEvents reads /me/events, so these
				// two scopes match those calls.
				return new string[] { "email", "user_events" };
			}
		}
	}
}
