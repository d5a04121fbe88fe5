/*
 * Registers the startup message feature: a singleton options object carrying the given
 * configuration URL, and StartupMessageService as the singleton implementation of
 * IStartupMessageService.
 */
using BraneLin.StartupMessage.Options;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.ViewModels.Dialogs.Startup;

namespace BraneLin.StartupMessage;

public static class Ext
{
    public static IServiceCollection AddStartupMessage(this IServiceCollection services, string configUrl)
    {
        services.AddSingleton<StartupMessageOptions>(_ => new StartupMessageOptions() { ConfigUrl = configUrl});
        services.AddSingleton<PrideTia.Apps.ViewModels.Dialogs.Startup.IStartupMessageService, StartupMessageService>();
        return services;
    }
}
