using System;
using System.Threading.Tasks;

using XCalendarApp.Model.Data;
using XCalendarApp.Model.OAuth2;
using XCalendarApp.Model.Settings;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Base for provider account factories; subclasses supply the concrete account type through
    /// New().
    /// </summary>
    public abstract class AccountFactoryProviderBase<T> : IAccountFactory where T : ICalendarAccount
    {
        public abstract AccountAuthorizationMode AuthorizationMode { get; }

        public abstract IOAuth2Signin OAuth2Signin { get; }

        protected abstract T New();

        /// <summary>
        /// Mutates the caller's options by setting ForceUpdate, so the same instance stays forced
        /// after the call returns.
        /// </summary>
        public virtual async Task<ICalendarAccount> Create(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
        {
            T account = New();

            // Force update remote information, to achieve e-mail address.
            accountOptions.ForceUpdate = true;

            // Account is returned only after Update completes; a failing Update propagates and
            // nothing is returned.
            await account.Update(accountSecurityInfo, accountOptions);
            return account;
        }
    }
}
