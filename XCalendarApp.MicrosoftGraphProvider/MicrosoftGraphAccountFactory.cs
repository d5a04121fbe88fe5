/*
 * Registers Microsoft Graph accounts with the provider base: they authorize through secure OAuth,
 * using the Microsoft sign-in service fetched from the dependency service each time the property
 * is read.
 */
using BraneLin.Apps.Common.OAuth;
using XCalendarApp.ProviderBase;
using XCalendarApp.MicrosoftProvider.ProviderTypes;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.MicrosoftGraphProvider;

public class MicrosoftGraphAccountFactory : AccountFactoryProviderBase<MicrosoftGraphAccount>
{
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.OAuthSecure;

    public override IOAuth2Signin OAuth2Signin => XDependencyService.Get<OAuth2MicrosoftSignin>();
}
