/*
 * Creates GMX accounts that sign in with user name and password; GmxAccount builds the CalDAV host
 * from the user name.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavProvider.CalDav;

namespace XCalendarApp.CalDavProvider.Gmx;

public class GmxAccountFactory : CalDavBaseAccountFactory<GmxAccount>
{
    /// <summary>
    /// Unlike the generic CalDAV factory's mode, this one does not ask for a server address.
    /// </summary>
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePassword;
}
