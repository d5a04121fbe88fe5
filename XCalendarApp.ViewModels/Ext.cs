/*
 * Registers the calendar app's view-model services in the dependency-injection container.
 */
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Settings;
using XCalendarApp.ViewModels.Dialogs.Accounts;
using XCalendarApp.ViewModels.Settings;

namespace XCalendarApp.ViewModels;

public static class Ext
{
    /// <summary>
    /// Each of the three interfaces is bound as a singleton, so every consumer shares one instance;
    /// it returns the same collection so calls can be chained.
    /// </summary>
    public static IServiceCollection AddCalendarViewModels(this IServiceCollection services)
    {
        services.AddSingleton<INewFeatureSettings, NewFeatureSettings>();
        services.AddSingleton<IVMCreateOrReconnectAccount, VMCreateOrReconnectAccount>();
        services.AddSingleton<IAccountHelpInfo, AccountHelpInfo>();
        return services;
    }
}
