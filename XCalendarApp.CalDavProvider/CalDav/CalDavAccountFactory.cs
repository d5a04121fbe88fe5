/*
 * Builds CalDavAccount instances via the base factory; sign-in asks for username, password and
 * server options.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.CalDavProvider.CalDav;

public class CalDavAccountFactory : CalDavBaseAccountFactory<CalDavAccount>
{
	public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePasswordServerOptions;
}
