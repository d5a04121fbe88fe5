/*
 * Creates OwnCloudAccount instances and uses the user name, password and server mode, since the
 * account reads its CalDAV address from the entered ServerUrl.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.ProviderBase;
using XCalendarApp.ProviderBase.Context;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Dav.Client.CalDav;
using BraneLin.Apps.Common.Scopes.Contexts;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.CalDavProvider.OwnCloud;

public class OwnCloudAccountFactory : CalDavBaseAccountFactory<OwnCloudAccount>
{
    /// <summary>
    /// Asks for a server address, which OwnCloudAccount.GetCalDavServerUrl returns unchanged.
    /// </summary>
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePasswordServer;
}
