/*
 * Extends the PKCE sign-in flow with Google-specific query parameters on the authorization URL,
 * and pre-fills the account name when one is known.
 */
namespace XCalendarApp.GoogleProvider {
  using BraneLin.Apps.Common.Net.WebRequests;
  using BraneLin.Apps.Common.OAuth;
  using System.Net;

  public class OAuth2GoogleSignin : OAuth2SigninPkceBase {
    public OAuth2GoogleSignin(OAuth2GoogleSettings settings, SingleWebRequest singleWebRequest) : base(settings, singleWebRequest) {
    }

    public override string GetSignInUrl(string? username) {
      var url = base.GetSignInUrl(username);
      // access_type=offline asks Google for a refresh token; include_granted_scopes and
      // enable_granular_consent are Google consent options added to the URL the base class builds.
      url += "&access_type=offline&include_granted_scopes=true&enable_granular_consent=true";
      // login_hint is added only for a non-empty username and is URL-encoded, since it is usually
      // an email address.
      if (!string.IsNullOrEmpty(username))//if user email is available add it
        url += $"&login_hint={WebUtility.UrlEncode(username)}";
      return url;
    }
  }
}
