/*
 * Creates webcal accounts with the WebCal authorization mode; there is no OAuth sign-in, and
 * asking for one throws NotSupportedException.
 */
using BraneLin.Apps.Common.Serialization;
using PrideTia.Apps.Model.Domain.Accounts;
using System.Runtime.CompilerServices;
using XCalendarApp.ProviderBase;

namespace XCalendarApp.WebCalProvider
{
    public class WebCalAccountFactory: AccountFactoryProviderBase<WebCalAccount>
    {
        public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.WebCal;

        public override BraneLin.Apps.Common.OAuth.IOAuth2Signin OAuth2Signin => throw new System.NotSupportedException();
    }
}
