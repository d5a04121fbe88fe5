using XCalendarApp.Model.Data;

namespace XCalendarApp.ProviderBase
{
    /// <summary>
    /// Empty base for account options that providers can extend.
    /// </summary>
    public class AccountOptionsBase : IAccountOptions
    {
        public AccountOptionsBase()
        {
        }
    }
}
