/*
 * Creates and loads accounts for one AuthorizationMode and offers an OAuth2 sign-in helper.
 * SingleSignOn returns the AccountSecurityInfo type that Create takes.
 */
using System;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.Model.Data
{
    public interface IAccountFactory
    {
        AccountAuthorizationMode AuthorizationMode { get; }

        IOAuth2Signin OAuth2Signin { get; }

        System.Threading.Tasks.Task<ICalendarAccount> Create(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions);

        System.Threading.Tasks.Task<AccountSecurityInfo> SingleSignOn();

        IAccount Load(Guid accountID);
    }
}
