/*
 * Declares that Facebook accounts sign in through OAuth, and fetches the sign-in object from the
 * dependency service on every read of OAuth2Signin.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.ProviderBase;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.FacebookProvider
{
    public class FacebookAccountFactory : AccountFactoryProviderBase<FacebookAccount>
    {
        public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.OAuth;

        public override IOAuth2Signin OAuth2Signin => XDependencyService.Get<OAuth2FacebookSignin>();
    }
}
