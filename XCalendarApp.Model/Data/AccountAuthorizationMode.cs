/*
 * Lists the ways an account gets authorized: Exchange, OAuth forms, WebCal, CalDAV credentials and
 * single sign-on.
 */
namespace XCalendarApp.Model.Data
{
    public enum AccountAuthorizationMode
    {
        Exchange,
        OAuth,
        OAuthSecure,
        WebCal,
        CaldavUsernamePassword,
        CaldavUsernamePasswordServer,
        SingleSignOn,
        CaldavUsernamePasswordServerOptions,
    }
}
