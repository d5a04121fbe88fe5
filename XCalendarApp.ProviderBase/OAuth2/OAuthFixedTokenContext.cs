/*
 * Token storage over a single AccountSecurityInfo: it returns that info's token and cannot store a
 * refreshed one.
 */
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.ProviderBase.OAuth2
{
    // Fixed token account settings token
    public class OAuthFixedTokenContext : IOAuthTokenStorage
    {
        private readonly AccountSecurityInfo _accountSecurityInfo;

        public OAuth2AccessToken Get
        {
            get
            {
                return this._accountSecurityInfo.OAuth2AccessToken;
            }
        }

        public OAuthFixedTokenContext(AccountSecurityInfo accountSecurityInfo)
        {
            this._accountSecurityInfo = accountSecurityInfo;
        }
        public Task StoreRefreshedToken(OAuth2AccessToken oAuth2AccessToken)
        {
            // The method is not async, so the exception is thrown at the call itself rather than
            // through the returned task.
            throw new NotSupportedException();
        }
    }
}
