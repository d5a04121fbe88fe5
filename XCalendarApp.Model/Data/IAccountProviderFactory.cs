/*
 * Declares an account factory's authorization mode and optional OAuth2 sign-in, and how accounts
 * are created, obtained via single sign-on, or loaded by ID.
 */
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.Model.Data;


public interface IAccountProviderFactory {
	AccountAuthorizationMode AuthorizationMode { get; }
	IOAuth2Signin? OAuth2Signin { get; }

	Task<ICalendarAccount> Create(
		AccountSecurityInfo accountSecurityInfo,
		IAccountOptions accountOptions);

	Task<AccountSecurityInfo> SingleSignOn();
	IAccount Load(Guid accountID);
}
