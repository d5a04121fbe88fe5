using System.Net;
using System.Net.Http;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace XCalendarApp.Tests;

/// <summary>
/// The platform services that Android fills in the app (004), given by the tests.
/// </summary>
public class TestAppSettings : AppSettingsBase
{
    private readonly Dictionary<string, object> _values = new();

    protected override T GetValueOrDefault<T>(string key, T defaultValue = default) =>
        _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

    protected override void AddOrUpdateValue<T>(string key, T value) => _values[key] = value;
}

public class TestLogWriter : ILogWriter
{
    private readonly System.Text.StringBuilder _log = new();
    public void Clear() => _log.Clear();
    public void Log(string message) => _log.AppendLine(message);
    public string GetAllContent() => _log.ToString();
}

public class TestDeviceInfo : IDeviceInfo
{
    public FormFactorType FormFactor => FormFactorType.Small;
    public OSType GetOSType() => OSType.Android;
    public string GetOsVersion() => "14";
    public string GetApplicationVersion() => "1.0";
    public string GetDefaultBrowser() => "test";
    public string GetDotNetVersion() => Environment.Version.ToString();
    public string GetDeviceName() => "test";
    public string GetDeviceDescription() => "test device";
    public string GetTimeZoneId() => TimeZoneInfo.Local.Id;
}

public class TestNetworkConnectivity : INetworkConnectivity
{
    public NetworkConnectivityStatus Status { get; set; } = NetworkConnectivityStatus.InternetAccess;
    public NetworkConnectivityStatus GetStatus() => Status;
}

public class TestHttpMessageHandlerFactory : IHttpMessageHandlerFactory
{
    public HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements, HttpCredential serverCredential, bool allowAutoRedirect) =>
        new HttpClientHandler
        {
            AllowAutoRedirect = allowAutoRedirect,
            Credentials = serverCredential == null ? null : new NetworkCredential(serverCredential.UserName, serverCredential.Password, serverCredential.Domain)
        };
}

public static class TestPlatform
{
    /// <summary>
    /// The framework's registrations (002 AddCommonServices) plus the platform services above.
    /// </summary>
    public static ServiceCollection CommonServices()
    {
        var services = new ServiceCollection();
        services.AddCommonServices("test.log", new ApplicationInfoOptions
        {
            ApplicationName = "Test",
            PrimaryAppColor = default,
            PrimaryAppColorDarkMode = default,
            AppUriScheme = "test",
            WebsiteUrl = "https://localhost/",
            PrivacyPolicyUrl = "https://localhost/privacy",
            DownloadUrl = null,
            FaqUrl = null,
            FeedbackUrl = _ => null,
            SupportEMailAddress = _ => null
        }, Guid.NewGuid(), OSType.Android);
        services.AddSingleton<IAppSettings, TestAppSettings>();
        services.AddSingleton<ILogWriter, TestLogWriter>();
        services.AddSingleton<IDeviceInfo, TestDeviceInfo>();
        services.AddSingleton<INetworkConnectivity, TestNetworkConnectivity>();
        services.AddSingleton<IHttpMessageHandlerFactory, TestHttpMessageHandlerFactory>();
        return services;
    }

    /// <summary>
    /// Builds the one container as the app does (002 XDependencyService.Build).
    /// </summary>
    public static IServiceProvider Start(IServiceCollection services)
    {
        XDependencyService.Build(services);
        return XDependencyService._serviceProvider;
    }
}

public class TestAppLauncher : BraneLin.Apps.Common.Launching.IAppLauncher
{
    public List<string> OpenedUrls { get; } = new();
    public Task OpenUrl(string url) { OpenedUrls.Add(url); return Task.CompletedTask; }
    public Task<bool> CanOpenUrl(string url) => Task.FromResult(true);
    public Task OpenMailApp(string to, string subject, string body = "") => Task.CompletedTask;
    public Task OpenStoreReview() => Task.CompletedTask;
    public Task ShareLink(string title, string link) => Task.CompletedTask;
    public Task ShareIcs(string filename, byte[] data) => Task.CompletedTask;
    public Task OpenNotificationSettings() => Task.CompletedTask;
}
