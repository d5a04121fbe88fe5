/*
 * Creates TaskAppAccount instances with single sign-on. Asking for an OAuth2 sign-in throws
 * NotSupportedException.
 */
using System;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.ProviderBase;
using XCalendarApp.TaskAppProvider.Dto;

namespace XCalendarApp.TaskAppProvider;

public class TaskAppAccountFactory : AccountFactoryProviderBase<TaskAppAccount>
{
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.SingleSignOn;
    public override IOAuth2Signin OAuth2Signin => throw new NotSupportedException();
}
