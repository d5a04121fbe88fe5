/*
 * Supplies Microsoft accounts that authorize via OAuth, with the OAuth2 sign-in helper taken from
 * the dependency service.
 */
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.ProviderBase;
using BraneLin.Apps.Common.OAuth;

namespace XCalendarApp.MicrosoftProvider
{
    /// <summary>
    /// Creates Microsoft accounts that sign in with OAuth2.
    /// </summary>
    public class MicrosoftAccountFactory : AccountFactoryProviderBase<MicrosoftAccount>
	{
		public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.OAuth;

		/// <summary>
		/// The expression body calls the dependency service on every read instead of storing the
		/// result.
		/// </summary>
		public override IOAuth2Signin OAuth2Signin
			=> XDependencyService.Get<OAuth2MicrosoftSignin>();
	}
}
