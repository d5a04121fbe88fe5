/*
 * Builds an OAuth2 sign-in URL for a username and asynchronously gets an access token from a URL.
 */
using System.Threading.Tasks;

namespace XCalendarApp.Model.OAuth2
{
    public interface IOAuth2Signin
    {
        string GetSignInUrl(string username);

        Task<OAuth2AccessToken> GetOAuthToken(string url);
    }
}
