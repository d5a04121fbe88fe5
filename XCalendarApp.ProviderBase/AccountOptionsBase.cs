using XCalendarApp.Model.Data;
using PrideTia.Apps.Model.Domain.Accounts;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Base for account options that providers can extend.
    /// </summary>
    public class AccountOptionsBase : IAccountOptions
    {
        public AccountOptionsBase()
        {
        }

        public bool ForceUpdate { get; set; }
    }
}
