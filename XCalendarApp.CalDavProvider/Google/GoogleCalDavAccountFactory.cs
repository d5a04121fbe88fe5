/*
 * Builds GoogleCalDavAccount instances with OAuth sign-in; OAuth2Signin resolves an
 * OAuth2GoogleSignin from the dependency service on every access.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.CalDavProvider.CalDav;

namespace XCalendarApp.CalDavProvider.Google;

public class GoogleCalDavAccountFactory : CalDavBaseAccountFactory<GoogleCalDavAccount>
{
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.OAuth;

    public override IOAuth2Signin OAuth2Signin => XDependencyService.Get<OAuth2GoogleSignin>();
}
