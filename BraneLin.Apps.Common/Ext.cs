/*
 * Registers the app's shared services in a Microsoft dependency injection container and returns
 * the same collection so calls can be chained. AddCommonServices captures its arguments in factory
 * lambdas: the log file name becomes LogWriterOptions, the options object is registered as given,
 * and the GUID and OS type feed the analytics client factory. Most services are singletons, while
 * the HTTP, web request and OAuth token services are scoped. AddDefaultExceptionPlugins is a
 * separate call that adds two exception handler plugins.
 */
using BraneLin.AnalyticsServer.Client;
using Microsoft.Extensions.DependencyInjection;
using BraneLin.AnalyticsServer.Dto;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Platform;

namespace BraneLin.Apps.Common;

public static class Ext
{
public static IServiceCollection AddCommonServices(this IServiceCollection services,
    string logFileName,
    ApplicationInfoOptions applicationInfoOptions,
    Guid applicationGuid,
    OSType osType,
    string? analyticsConfigCacheDirPath = null)
{
    services.AddSingleton<BraneLin.Apps.Common.Mediator.IMediator, BraneLin.Apps.Common.Mediator.Mediator>();
    services.AddSingleton<ILogger, XLogger>();
    services.AddSingleton<BraneLin.Apps.Common.Localization.ILocalizer, BraneLin.Apps.Common.Localization.XLocalizer>();
    services.AddSingleton<BraneLin.Apps.Common.ExceptionHandling.IExceptionHandler, BraneLin.Apps.Common.ExceptionHandling.ExceptionHandler>();
    services.AddSingleton<BraneLin.Apps.Common.ExceptionHandling.WidgetErrorSettings>();
    services.AddSingleton<BraneLin.Apps.Common.Net.Settings.NetworkSettings>();
    // Built on first resolution from the captured logFileName; no other LogWriterOptions property
    // is set here.
    services.AddSingleton<LogWriterOptions>(_ => new LogWriterOptions() { LogFileName = logFileName });
    // The factory hands back the caller's own instance, so every consumer shares that object.
    services.AddSingleton<ApplicationInfoOptions>(_ => applicationInfoOptions);
    services.AddSingleton<IApplicationInfo, ApplicationInfo>();
    services.AddSingleton<ICommonApplicationSettings, CommonApplicationSettings>();

    // Scoped means each DI scope gets its own instance, whereas SingleWebRequest below is one for
    // the whole container.
    services.AddScoped<BraneLin.Apps.Common.Net.HttpClients.OneHttpClientFactory>();
    services.AddSingleton<BraneLin.Apps.Common.Net.WebRequests.SingleWebRequest>();
    services.AddScoped<BraneLin.Apps.Common.Net.WebRequests.ScopedWebRequest>();

    services.AddScoped<BraneLin.Apps.Common.OAuth.IOAuthTokenService, BraneLin.Apps.Common.OAuth.OAuthTokenService>();
    services.AddScoped<BraneLin.Apps.Common.Net.WebRequests.ScopedOAuthJsonWebRequest>();

    services
    .AddContextAccessor<BraneLin.Apps.Common.Scopes.Contexts.ICancellationContext>()
    .AddContextAccessor<BraneLin.Apps.Common.OAuth.IOAuthTokenStorage>()
    .AddContextAccessor<BraneLin.Apps.Common.OAuth.IOAuth2Settings>();

    services.AddSingleton<IAnalyticsClient>((sp) =>
    {
        var appId = applicationGuid;
        // Runs when IAnalyticsClient is first resolved, not at registration, so an unmapped OSType
        // throws at that point. ChromeOS reports as Android.
        var os = osType switch
        {
            OSType.Windows => OsType.Windows,
            OSType.Android => OsType.Android,
            OSType.ChromeOS => OsType.Android,
            OSType.iOS => OsType.iOS,
            OSType.MacOS => OsType.macOS,
            _ => throw new Exception($"Unknown OSType {osType}")
        };
        // The three delegates resolve IApplicationInfo and IDeviceInfo from the provider each time
        // they are called, and GetRequiredService throws if either cannot be resolved. Config sync
        // is turned off.
        var client = AnalyticsClient.Create(
            appId,
            os,
            keepConfigInSync: false,
            () => new Guid(sp.GetRequiredService<IApplicationInfo>().ApplicationId),
            () => sp.GetRequiredService<IDeviceInfo>().GetApplicationVersion(),
            () => sp.GetRequiredService<IDeviceInfo>().GetDeviceDescription(),
            analyticsConfigCacheDirPath: analyticsConfigCacheDirPath);
        return client;
    });
    services.AddSingleton<BraneLin.Apps.Common.Analytics.IAppAnalytics, BraneLin.Apps.Common.Analytics.BraneLinAnalytics>();

    return services;
}

public static IServiceCollection AddDefaultExceptionPlugins(this IServiceCollection services)
{
    // Both plugins share one service type: resolving IEnumerable of IExceptionHandlerPlugin yields
    // both in this order, while a single resolution yields only the last.
    services.AddSingleton<BraneLin.Apps.Common.ExceptionHandling.IExceptionHandlerPlugin, BraneLin.Apps.Common.ExceptionHandling.Plugins.ExceptionFileLoggingPlugin>();
    services.AddSingleton<BraneLin.Apps.Common.ExceptionHandling.IExceptionHandlerPlugin, BraneLin.Apps.Common.ExceptionHandling.Plugins.ExceptionAnalyticsLoggingPlugin>();
    return services;
}
}
