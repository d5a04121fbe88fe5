/*
 * Registers the shared calendar services; ApplicationSettings is added as a singleton, so every
 * resolution gets the same instance.
 */
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common
{
    public static class Ext
    {
        public static IServiceCollection AddCalendarCommonServices(this IServiceCollection services)
        {
            services.AddSingleton<ApplicationSettings>();
            return services;
        }
    }
}
