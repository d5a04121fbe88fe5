using System;
using System.Threading.Tasks;

using XCalendarApp.Model.Data;
using XCalendarApp.Model.Settings;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.OAuth;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Base for provider account factories; New() resolves the concrete account type from the
    /// service container.
    /// </summary>
    public abstract class AccountFactoryProviderBase<T> : IAccountProviderFactory where T : class, ICalendarAccount
    {
        public abstract AccountAuthorizationMode AuthorizationMode { get; }

        public abstract IOAuth2Signin OAuth2Signin { get; }

        protected virtual T New()
        {
            return XDependencyService.Get<T>();
        }

        /// <summary>
        /// Mutates the caller's options by setting ForceUpdate, so the same instance stays forced
        /// after the call returns.
        /// </summary>
        public virtual async Task<ICalendarAccount> Create(AccountSecurityInfo accountSecurityInfo, IAccountOptions accountOptions)
        {
            T account = New();

            // Force update remote information, to achieve e-mail address.
            if (accountOptions != null)
                accountOptions.ForceUpdate = true;

            // Account is returned only after Create completes; a failing Create propagates and
            // nothing is returned.
            await account.Create(accountSecurityInfo, accountOptions);
            return account;
        }

        /// <summary>
        /// Providers without a single sign-on of their own do not support it.
        /// </summary>
        public virtual Task<AccountSecurityInfo> SingleSignOn()
        {
            throw new NotSupportedException();
        }

        public IAccount Load(Guid accountID)
        {
            return New().Load(accountID);
        }
    }
}
