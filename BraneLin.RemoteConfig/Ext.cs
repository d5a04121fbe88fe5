/*
 * Registers config of type T for dependency injection: a singleton options object carrying the URL
 * and default JSON, which the singleton RemoteConfig<T> behind IRemoteConfig<T> receives through
 * its constructor.
 */
using BraneLin.RemoteConfig.Options;

using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.RemoteConfig
{
    public static class Ext
    {
        public static IServiceCollection AddRemoteConfig<T>(this IServiceCollection services, string configUrl, string defaultJsonConfig) where T : class
        {
            services.AddSingleton(_ => new RemoteConfigOptions<T>
            {
                ConfigUrl = configUrl,
                DefaultJsonValue = defaultJsonConfig
            });

            services.AddSingleton<IRemoteConfig<T>, RemoteConfig<T>>();

            return services;
        }
    }
}
