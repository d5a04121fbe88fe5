using BraneLin.Licenses.Options;
using PrideTia.Licenses;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using BraneLin.RemoteConfig;

namespace BraneLin.Licenses;

/// <summary>
/// Registers the licensing pieces in one call so apps only need to supply the remote copy URL, its
/// JSON fallback and the store product id.
/// </summary>
public static class Ext
{
    /// <summary>
    /// Adds the core licensing services that will check for access to paid features
    /// </summary>
    /// <param name="services">Services.</param>
    /// <param name="licenseConfigUrl">The remote config url of copy used in the license screen</param>
    /// <param name="licenseDefaultJsonConfig">Copy used in the license screen if access to the remote copy fails.  This is the raw JSON string</param>
    /// <param name="premiumProductId">The product id used to identified the in app purchase as configured in both the app and Apple Connect</param>
    public static IServiceCollection AddBraneLinLicenseServices(this IServiceCollection services, string licenseConfigUrl, string licenseDefaultJsonConfig, string premiumProductId)
    {
        services.AddMultiPlatformLicenses();
        services.AddRemoteConfig<BraneLin.Licenses.Config.LicenseConfig>(licenseConfigUrl, licenseDefaultJsonConfig);
        // The product id is captured once at registration, so one container serves exactly one
        // premium product.
        services.AddSingleton(_ => new PremiumLicenseServiceOptions { PremiumProductId = premiumProductId });
        services.AddSingleton<IInAppBillingVerifyPurchase, PurchaseVerificationService>();
        services.AddSingleton<IPremiumLicenseService, PremiumLicenseService>();
        // Singleton so every consumer shares one license cache; separate instances could keep
        // stale cached answers.
        services.AddSingleton<ILicenseStore, LicenseStore>();
        return services;
    }
}
