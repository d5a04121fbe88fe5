/*
 * Creates YahooAccount instances and asks only for user name and password, as the server address
 * is fixed.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavProvider.CalDav;

namespace XCalendarApp.CalDavProvider.Yahoo;

public class YahooAccountFactory : CalDavBaseAccountFactory<YahooAccount>
{

    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePassword;
}
