/*
 * Token storage backed by an account: it reads the current token from the account's security info
 * and hands refreshed tokens to a caller-supplied callback.
 */
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase.OAuth2
{
    public class OAuthAccountTokenContext : IOAuthTokenStorage
    {
        private readonly IAccount _account;
        private readonly Func<OAuth2AccessToken, Task> _onStoreRefrehsToken;

        public OAuth2AccessToken Get
        {
            get
            {
                // The explicit cast throws InvalidCastException if the account does not implement
                // IBaseAccount; the token is read afresh on each access.
                return ((IBaseAccount)this._account).AccountSecurityInfo.OAuth2AccessToken;
            }
        }

        public OAuthAccountTokenContext(IAccount account, Func<OAuth2AccessToken, Task> onStoreRefrehsToken)
        {
            this._account = account;
            this._onStoreRefrehsToken = onStoreRefrehsToken;
        }
        public async Task StoreRefreshedToken(OAuth2AccessToken oAuth2AccessToken)
        {
            // With no callback, the refreshed token is discarded and the task still completes.
            if (this._onStoreRefrehsToken != null)
            {
                await this._onStoreRefrehsToken(oAuth2AccessToken);
            }
        }
    }
}
