namespace BraneLin.Apps.Common.Net.WebRequests;

public static class BearerTokenExtensions
{
    /// <summary>
    /// Gives the Authorization header value for an OAuth 2 access token, e.g. "abc" becomes
    /// "Bearer abc".
    /// </summary>
    public static string ToBearerToken(this string accessToken)
    {
        return "Bearer " + accessToken;
    }
}
