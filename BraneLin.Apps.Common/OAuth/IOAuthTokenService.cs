/*
 * Supplies the access token and its scopes, and can refresh the token.
 */
#nullable disable
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.OAuth;

public interface IOAuthTokenService
{
	string GetAccessTokenString();
	bool HasRefreshToken { get; }
	Task RefreshAccessToken();

	string[] GetScopes();
}
