/*
 * Builds ICloudAccount instances; sign-in asks only for username and password, without server
 * options.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavProvider.CalDav;

namespace XCalendarApp.CalDavProvider.ICloud;

public class ICloudAccountFactory : CalDavBaseAccountFactory<ICloudAccount>
{
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePassword;
}
