using System.Net;
using BraneLin.Apps.Common.Json;
using BraneLin.Apps.Common.Net.WebRequests;

namespace BraneLin.Apps.Common.OAuth;

/// <summary>
/// Authorization code sign-in (RFC 6749 section 4.1) with the endpoints and client values of the
/// given settings. Subclasses build the sign-in URL and read the redirect URL.
/// </summary>
public abstract class OAuth2SigninBase : IOAuth2Signin
{
    private readonly IOAuth2Settings _settings;
    private readonly SingleWebRequest _singleWebRequest;

    protected OAuth2SigninBase(IOAuth2Settings settings, SingleWebRequest singleWebRequest)
    {
        _settings = settings;
        _singleWebRequest = singleWebRequest;
    }

    protected string SignInBaseUrl => _settings.SignInBaseUrl;

    protected string ClientId => _settings.ClientId;

    protected string RedirectUri => _settings.RedirectUri;

    /// <summary>
    /// The scopes joined with spaces and URL-encoded once, so "a" and "b" give "a+b".
    /// </summary>
    protected string ScopesString => WebUtility.UrlEncode(string.Join(" ", _settings.Scopes));

    public virtual string GetSignInUrl(string username = null)
    {
        return GetSignInUrl(ScopesString, username);
    }

    protected abstract string GetSignInUrl(string scopeString, string username);

    /// <summary>
    /// Implementations take the redirect URL and return null when it carries neither a result nor
    /// an error.
    /// </summary>
    public abstract Task<OAuth2AccessToken> GetOAuthToken(string url);

    /// <summary>
    /// Exchanges the authorization code at the token endpoint with a form POST. The client secret
    /// is sent only when the settings have one; a PKCE code verifier only when one is given.
    /// </summary>
    protected async Task<OAuth2AccessToken> GetAccessToken(string code, string codeVerifier = null)
    {
        var requestData = $"grant_type=authorization_code&code={WebUtility.UrlEncode(code)}&redirect_uri={WebUtility.UrlEncode(RedirectUri)}&client_id={WebUtility.UrlEncode(ClientId)}";
        if (_settings.ClientSecret != null)
        {
            requestData += $"&client_secret={WebUtility.UrlEncode(_settings.ClientSecret)}";
        }
        if (codeVerifier != null)
        {
            requestData += $"&code_verifier={codeVerifier}";
        }

        var responseContent = await _singleWebRequest.Post(_settings.AccessTokenUrl, requestData, "application/x-www-form-urlencoded");
        return JsonTextUtility.Decode<OAuth2AccessToken>(responseContent);
    }
}
