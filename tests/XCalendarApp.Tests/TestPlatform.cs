/*
 * Builds the dependency container that every test uses. CommonServices registers the framework's
 * shared services and replaces the Android-filled platform services with in-memory or fixed
 * versions. CalendarServices adds the calendar, SQLite, model and provider-base layers on a given
 * folder. StartCalendar builds the container, migrates the database and moves the expanded range
 * end. Start returns the provider stored in XDependencyService's static field, and test
 * parallelization is disabled for the whole assembly, so tests run one at a time.
 */
using System.Net;
using System.Net.Http;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using Microsoft.Extensions.DependencyInjection;
using XCalendarApp.Common;
using XCalendarApp.Common.Droid.Timezones;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.ProviderBase;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace XCalendarApp.Tests;

/// <summary>
/// The platform services that Android fills in the app (BraneLin.Apps.Common.Droid), given by the tests.
/// </summary>
public class TestAppSettings : AppSettingsBase
{
    /// <summary>
    /// Settings live only in memory, for as long as the singleton lives.
    /// </summary>
    private readonly Dictionary<string, object> _values = new();

    /// <summary>
    /// The stored object is cast to T, so reading a key as a different type than it was written
    /// with throws: an int stored as 5 and read as long raises InvalidCastException. A missing key
    /// returns defaultValue.
    /// </summary>
    protected override T GetValueOrDefault<T>(string key, T defaultValue = default) =>
        _values.TryGetValue(key, out var value) ? (T)value : defaultValue;

    /// <summary>
    /// Overwrites any earlier value for the key.
    /// </summary>
    protected override void AddOrUpdateValue<T>(string key, T value) => _values[key] = value;
}

public class TestLogWriter : ILogWriter
{
    /// <summary>
    /// Log lines stay in memory; Clear empties them, and GetAllContent returns everything logged
    /// since.
    /// </summary>
    private readonly System.Text.StringBuilder _log = new();
    public void Clear() => _log.Clear();
    public void Log(string message) => _log.AppendLine(message);
    public string GetAllContent() => _log.ToString();
}

/// <summary>
/// Fixed values for a small Android device. The time zone id is the host machine's local zone, so
/// local times in the tests follow the machine running them.
/// </summary>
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
    /// <summary>
    /// Settable, so a test can switch the connectivity status; it defaults to internet access.
    /// </summary>
    public NetworkConnectivityStatus Status { get; set; } = NetworkConnectivityStatus.InternetAccess;
    public NetworkConnectivityStatus GetStatus() => Status;
}

public class TestHttpMessageHandlerFactory : IHttpMessageHandlerFactory
{
    /// <summary>
    /// Returns a real HttpClientHandler, so requests actually go over the network. A null
    /// credential means no credentials; otherwise the user name, password and domain are copied
    /// into a NetworkCredential.
    /// </summary>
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
    /// The framework's registrations (BraneLin.Apps.Common AddCommonServices) plus the platform services above.
    /// </summary>
    public static ServiceCollection CommonServices()
    {
        var services = new ServiceCollection();
        // Uses log file "test.log", a new Guid on each call and Android as the OS. Required app
        // info gets test values, and optional links are null.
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
        // For a single-service resolve, the container uses the last registration of an interface,
        // so these take precedence over any earlier one.
        services.AddSingleton<IAppSettings, TestAppSettings>();
        services.AddSingleton<ILogWriter, TestLogWriter>();
        services.AddSingleton<IDeviceInfo, TestDeviceInfo>();
        services.AddSingleton<INetworkConnectivity, TestNetworkConnectivity>();
        services.AddSingleton<IHttpMessageHandlerFactory, TestHttpMessageHandlerFactory>();
        return services;
    }

    /// <summary>
    /// The calendar's storage, model and provider base (XCalendarApp.Common, XCalendarApp.QueryHandlers, XCalendarApp.SQLite, XCalendarApp.Model, XCalendarApp.ProviderBase) on a SQLite file in
    /// folder, with the platform's file, time zone (XCalendarApp.Common.Droid XTimeZoneHelper) and text services.
    /// </summary>
    public static ServiceCollection CalendarServices(string folder)
    {
        // Starts from CommonServices, so the platform test services are included.
        var services = CommonServices();
        // Registered as an instance, so every database, log and shared file path resolves inside
        // folder.
        services.AddSingleton<IFileHelper>(new TestFileHelper(folder));
        // The time zone helper from the app's Android code, used as it is.
        services.AddSingleton<IXTimeZoneHelper, XTimeZoneHelper>();
        services.AddSingleton<ILocalization, TestLocalization>();
        services.AddCalendarCommonServices();
        services.AddQueryHandlers();
        services.AddSQLiteRepository();
        services.AddModels();
        services.AddProviderBase();
        return services;
    }

    /// <summary>
    /// Builds the container, then creates the schema and moves the expanded range to its new end, as
    /// the app's start (XCalendarApp.ApplicationControl CalendarApplicationStarter) and sync (XCalendarApp.Model Model) do.
    /// </summary>
    public static IServiceProvider StartCalendar(IServiceCollection services)
    {
        // Builds first, because migration and the expanded range both need resolved services.
        var sp = Start(services);
        // The schema must exist before any account or query touches the database.
        sp.GetRequiredService<CalendarDatabase>().Migrate(sp.GetRequiredService<ApplicationSettings>());
        var expandedDataManager = sp.GetRequiredService<IExpandedDataManager>();
        // Sets the end of the expanded range to the newly computed end, which is what the
        // date-range queries then read within.
        expandedDataManager.UpdateEndDateTime(expandedDataManager.GetNewEndDateTime());
        return sp;
    }

    /// <summary>
    /// Builds the one container as the app does (BraneLin.Apps.Common XDependencyService.Build).
    /// </summary>
    public static IServiceProvider Start(IServiceCollection services)
    {
        XDependencyService.Build(services);
        // Returns the static field rather than a value from Build, so this depends on Build having
        // set it.
        return XDependencyService._serviceProvider;
    }
}

/// <summary>
/// Records every opened URL in order, reports every URL as openable, and does nothing for the other
/// actions.
/// </summary>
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

/// <summary>
/// The app's data folder, here a temp folder (BraneLin.Apps.Common.Droid XFileHelper on Android).
/// </summary>
public class TestFileHelper(string folder) : IFileHelper
{
    /// <summary>
    /// Data, database, log and shared files all resolve to the one folder.
    /// </summary>
    public string GetDataFolderPath() => folder;
    public string GetDatabaseFilePath(string filename, string appGroupName = null) => Path.Combine(folder, filename);
    public string GetLogFilePath(string filename) => Path.Combine(folder, filename);
    /// <summary>
    /// Deletes the path exactly as given, without combining it with folder.
    /// </summary>
    public void DeleteFile(string filename) => File.Delete(filename);
    public string ReadAllFileContent(string filePath) => File.ReadAllText(filePath);
    public string GetAppSharedPath(string filename) => Path.Combine(folder, filename);
}

/// <summary>
/// The platform texts (BraneLin.Apps.Common.Droid XLocalization on Android); no key is known here.
/// </summary>
public class TestLocalization : ILocalization
{
    /// <summary>
    /// Returns null for every identifier, so any localized text lookup yields null.
    /// </summary>
    public string GetString(string identifier) => null;
}
