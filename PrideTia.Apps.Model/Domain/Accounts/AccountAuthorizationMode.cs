/*
 * The ways an account can be authorized; IAccountFactory.GetAuthorizationMode returns one of these
 * for each account type.
 */
namespace PrideTia.Apps.Model.Domain.Accounts;

public enum AccountAuthorizationMode
{
  Exchange,
  OAuth,
  OAuthSecure,
  WebCal,
  CaldavUsernamePassword,
  CaldavUsernamePasswordServer,
  SingleSignOn,
  CaldavUsernamePasswordServerOptions
}
