/*
 * Produces a sign-in URL for a user and obtains an OAuth 2 token from a URL.
 */
#nullable disable
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.OAuth;

public interface IOAuth2Signin
{
	string GetSignInUrl(string username);
	Task<OAuth2AccessToken> GetOAuthToken(string url);
}
