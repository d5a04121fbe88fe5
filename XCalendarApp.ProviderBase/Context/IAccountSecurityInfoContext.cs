/*
 * Contract for reading the AccountSecurityInfo held by the current context.
 */
using PrideTia.Apps.Model.Settings;

namespace XCalendarApp.ProviderBase.Context
{
    public interface IAccountSecurityInfoContext
    {
        public AccountSecurityInfo AccountSecurityInfo { get; } 
    }
}
