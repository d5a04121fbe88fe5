using System.Buffers.Text;
using System.Net;
using System.Security.Cryptography;
using System.Text;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.Web;

namespace BraneLin.Apps.Common.OAuth;

/// <summary>
/// Authorization code sign-in for public clients with PKCE (RFC 7636, method S256). Each sign-in
/// URL gets a new code verifier, which the code exchange of the same instance then sends.
/// </summary>
public abstract class OAuth2SigninPkceBase : OAuth2SigninBase
{
    private const string CODE_KEY = "code";
    private const string ERROR_KEY = "error";
    private const string ERROR_DESCRIPTION = "error_description";

    private string _codeVerifier;

    protected OAuth2SigninPkceBase(IOAuth2Settings settings, SingleWebRequest singleWebRequest) : base(settings, singleWebRequest)
    {
    }

    /// <summary>
    /// The user name is not used here; subclasses may add a login hint.
    /// </summary>
    protected override string GetSignInUrl(string scopeString, string username)
    {
        // 32 random bytes give a 43-character verifier, the shortest RFC 7636 allows.
        _codeVerifier = Base64Url.EncodeToString(RandomNumberGenerator.GetBytes(32));
        var codeChallenge = Base64Url.EncodeToString(SHA256.HashData(Encoding.ASCII.GetBytes(_codeVerifier)));

        return $"{SignInBaseUrl}?client_id={WebUtility.UrlEncode(ClientId)}&response_type=code&redirect_uri={WebUtility.UrlEncode(RedirectUri)}&scope={scopeString}&code_challenge={codeChallenge}&code_challenge_method=S256";
    }

    /// <summary>
    /// A code in the redirect URL is exchanged for tokens, an error throws OAuthConnectException
    /// with the description, and anything else returns null.
    /// </summary>
    public override async Task<OAuth2AccessToken> GetOAuthToken(string url)
    {
        var urlParam = new UrlParam(url);

        if (urlParam.Contains(CODE_KEY))
        {
            Logger.LogDebug(Module.Account, "Authorization code received");
            return await GetAccessToken(urlParam.Get(CODE_KEY), _codeVerifier);
        }

        if (urlParam.Contains(ERROR_KEY))
        {
            throw new OAuthConnectException(urlParam.Get(ERROR_DESCRIPTION), urlParam.Get(ERROR_KEY));
        }

        return null;
    }
}
