/*
 * Holds one AccountSecurityInfo, fixed at construction, and exposes it read-only through
 * IAccountSecurityInfoContext.
 */
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.ProviderBase.Context
{
    public class AccountSecurityInfoContext : IAccountSecurityInfoContext
    {
        private readonly AccountSecurityInfo _accountSecurityInfo;

        public AccountSecurityInfo AccountSecurityInfo => _accountSecurityInfo;

        public AccountSecurityInfoContext(AccountSecurityInfo accountSecurityInfo)
        {
            // Stored exactly as given; a null argument is not rejected.
            _accountSecurityInfo = accountSecurityInfo;
        }
    }
}
