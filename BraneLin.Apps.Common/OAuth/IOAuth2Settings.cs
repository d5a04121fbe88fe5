/*
 * Holds the OAuth 2 client configuration: endpoints, client credentials, redirect URI and
 * requested scopes.
 */
#nullable disable
namespace BraneLin.Apps.Common.OAuth;

public interface IOAuth2Settings
{
	public string SignInBaseUrl { get; }
	public string AccessTokenUrl { get; }
	public string ClientId { get; }
	public string ClientSecret { get; }
	public string RedirectUri { get; }
	public string[] Scopes { get; }
}
