/*
 * Exposes the stored OAuth 2 token and saves a refreshed one asynchronously.
 */
#nullable disable
using System.Threading.Tasks;

namespace BraneLin.Apps.Common.OAuth;

public interface IOAuthTokenStorage
{
	OAuth2AccessToken Get { get; }
	Task StoreRefreshedToken(OAuth2AccessToken oAuth2AccessToken);
}
