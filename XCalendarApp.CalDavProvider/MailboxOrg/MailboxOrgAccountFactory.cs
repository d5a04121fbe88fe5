/*
 * Creates MailboxOrgAccount instances and asks only for user name and password, as the server
 * address is fixed.
 */
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.CalDavProvider.CalDav;

namespace XCalendarApp.CalDavProvider.MailboxOrg;

public class MailboxOrgAccountFactory : CalDavBaseAccountFactory<MailboxOrgAccount>
{
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePassword;
}
