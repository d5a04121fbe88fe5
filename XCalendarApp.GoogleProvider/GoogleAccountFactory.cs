/*
 * Ties Google accounts to OAuth authorization and supplies the Google PKCE sign-in object, which
 * is fetched from the dependency service each time the property is read.
 */
namespace XCalendarApp.GoogleProvider {
  using PrideTia.Apps.Model.Domain.Accounts;
  using BraneLin.Apps.Common.OAuth;
  using XCalendarApp.ProviderBase;
  using BraneLin.Apps.Common.DependencyServices;

  public class GoogleAccountFactory : AccountFactoryProviderBase<GoogleAccount> {
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.OAuth;

    public override IOAuth2Signin OAuth2Signin => XDependencyService.Get<OAuth2GoogleSignin>();
  }
}
