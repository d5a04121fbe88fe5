/*
 * Registers the license types for dependency injection. AccountManagementApi alone is scoped, so
 * each scope created through IScopedServiceFactory gets its own instance; everything else,
 * including the cached checker, settings, token storage and sign-in objects, is shared as a
 * singleton.
 */
using BraneLin.Apps.Common.OAuth;
using BraneLin.Apps.Common.Scopes.ScopedServices;
using Microsoft.Extensions.DependencyInjection;

namespace PrideTia.Licenses;

public static class Ext
{
    public static IServiceCollection AddMultiPlatformLicenses(this IServiceCollection services)
    {
        services.AddSingleton<OAuth2LicenseServerSettings>();
        services.AddSingleton<OAuth2LicenseServerSignin>();
        services.AddScoped<AccountManagementApi>();

        services.AddSingleton<MultiPlatformLicenseService>();
        services.AddSingleton<CachedAccountLicenseChecker>();

        services.AddSingleton<OAuthLicenseServerTokenStorage>();

        services.AddSingleton<IScopedServiceFactory, ScopedServiceFactory>();

        return services;
    }
}
