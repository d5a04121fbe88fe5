/*
 * Registers this assembly's services on an IServiceCollection: a context accessor for
 * IAccountSecurityInfoContext and the JSON serializer for OAuth web requests.
 */
using BraneLin.Apps.Common.Net.WebRequests;
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common.Json;
using XCalendarApp.ProviderBase.OAuth2;

namespace XCalendarApp.ProviderBase
{
    public static class Ext
    {
        public static IServiceCollection AddProviderBase(this IServiceCollection services)
        {
            // Context
            services.AddContextAccessor<Context.IAccountSecurityInfoContext>();


            // Registered as a singleton, so every resolution within the container shares one
            // serializer instance.
            services.AddSingleton<IOAuthJsonWebRequestSerializer, OAuthJsonWebRequestNewtonSoftSerializer>();

            return services;
        }
        
    }
}
