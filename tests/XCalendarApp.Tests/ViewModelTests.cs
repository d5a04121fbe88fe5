using BraneLin.Apps.Common;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Emojis;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Threading;
using BraneLin.Apps.Common.Timers;
using BraneLin.Licenses;
using BraneLin.StartupMessage;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Notifications;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using XCalendarApp.ViewModels;
using XCalendarApp.ViewModels.Main;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The view models and services as the screens call them, in the container the app builds
/// (020 PrideTiaAppLifecycleController.OnStartup through 038 CalendarAppLifecycleController), with
/// the platform parts Android fills given by the tests below.
/// </summary>
public class ViewModelTests : IDisposable
{
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-vm").FullName;
    private readonly TestAppLifecycleController _app;

    public ViewModelTests()
    {
        _app = new TestAppLifecycleController(_folder);
        _app.OnStartup("test");
    }

    public void Dispose()
    {
        Directory.Delete(_folder, true);
    }

    private static T Get<T>() where T : class => XDependencyService.Get<T>();

    private static TestNavigationManager Navigator => (TestNavigationManager)Get<INavigationManager>();

    [Fact]
    public void CompositionRoot_EveryServiceTheAppRegisters_Resolves()
    {
        // What 038 ConfigureCoreApplicationServices and ConfigureApplicationServices and 020
        // AddPrideTiaViewModels register, resolved from the app's container.
        var registered = new ServiceCollection();
        registered.AddQueryHandlers();
        registered.AddSQLiteRepository();
        registered.AddModels();
        registered.AddApplicationControl();
        registered.AddCalendarViewModels();
        registered.AddPrideTiaViewModels();

        using var scope = XDependencyService._serviceProvider.CreateScope();
        var failures = new List<string>();
        foreach (var serviceType in registered.Select(d => d.ServiceType).Where(t => !t.IsGenericTypeDefinition).Distinct())
        {
            try
            {
                Assert.NotNull(scope.ServiceProvider.GetRequiredService(serviceType));
            }
            catch (Exception ex)
            {
                failures.Add($"{serviceType}: {ex.Message}");
            }
        }

        Assert.True(failures.Count == 0, string.Join(Environment.NewLine, failures));
    }
}

/// <summary>
/// The app's lifecycle with the Android registrations (033 DroidAppLifeCycleController) replaced
/// by the test platform.
/// </summary>
public class TestAppLifecycleController(string folder) : CalendarAppLifecycleController(false)
{
    protected override Guid ApplicationGuid => new("5b0bcd69-52a4-4f4b-9c39-1c0fbdc0b6a4");
    protected override OSType OsType => OSType.Android;
    protected override string AnalyticsConfigCacheDirPath => folder;

    protected override void ConfigurePlatformCommonServices(IServiceCollection services)
    {
        services.AddCalendarCommonServices();
        services.AddSingleton<IAppSettings, TestAppSettings>();
        services.AddSingleton<ILogWriter, TestLogWriter>();
        services.AddSingleton<IDeviceInfo, TestDeviceInfo>();
        services.AddSingleton<INetworkConnectivity, TestNetworkConnectivity>();
        services.AddSingleton<IHttpMessageHandlerFactory, TestHttpMessageHandlerFactory>();
        services.AddSingleton<IFileHelper>(new TestFileHelper(folder));
        services.AddSingleton<IXTimeZoneHelper, TestTimeZoneHelper>();
        services.AddSingleton<IXLocalization, TestLocalization>();
        services.AddSingleton<BraneLin.Apps.Common.Localization.ILocalization, TestLocalization>();
        services.AddSingleton<IMainThread, TestMainThread>();
        services.AddSingleton<ITimers, TestTimers>();
        services.AddSingleton<IAppLauncher, TestAppLauncher>();
        services.AddSingleton<IApplicationThemes, TestApplicationThemes>();
        services.AddSingleton<IClipboardHelper, TestClipboardHelper>();
        services.AddSingleton<IEmojiSupport, TestEmojiSupport>();
        services.AddSingleton<PrideTia.Apps.EventStore.IEventStoreLocator>(new FolderEventStoreLocator(folder));
    }

    protected override void ConfigureErrorHandling(IServiceCollection services)
    {
        services.AddSingleton<IExceptionHandlerPlugin, TestExceptionPlugin>();
    }

    protected override void ConfigurePlatformApplicationServices(IServiceCollection services)
    {
        services.AddSingleton<IXBackgroundSyncTaskScheduler, TestBackgroundSyncTaskScheduler>();
        services.AddSingleton<IXBadgeManager, TestBadgeManager>();
        services.AddSingleton<IXPushNotifications, TestPushNotifications>();
        services.AddSingleton<IXWidgetScheduler, TestWidgetScheduler>();
        services.AddSingleton<IXReminderNotificationScheduler, TestReminderNotificationScheduler>();
        services.AddSingleton<INavigationManager, TestNavigationManager>();
        services.AddSingleton<IXBackgroundTaskRunner, TestBackgroundTaskRunner>();
        services.AddBraneLinLicenseServices("https://127.0.0.1:1/license_config.json",
            "{\"LanguageConfigurations\":[{\"Language\":\"nl\",\"LicensingFrom\":\"2020-01-01T00:00:00\"},{\"Language\":\"*\",\"LicensingFrom\":\"2099-01-01T00:00:00\"}]}", "premium");
        services.AddSingleton<IInAppBilling, InAppBillingImplementation>();
        services.AddSingleton<IXAlertService, TestAlertService>();
        services.AddSingleton<ITextInputDialog, TestAlertService>();
        services.AddStartupMessage("https://127.0.0.1:1/startup_message.json");
    }
}

/// <summary>
/// Records what the app shows; a dialog shown and waited for returns at once, as if closed.
/// </summary>
public class TestNavigationManager : INavigationManager
{
    public List<IVM> Shown { get; } = new();
    public int ClosedDialogs { get; private set; }

    public T Last<T>() => Shown.OfType<T>().LastOrDefault();

    public void Show(IVM vm) { lock (Shown) Shown.Add(vm); }
    public Task ShowAndWait(IDialogVM vm) { Show(vm); return Task.CompletedTask; }
    public void CloseDialog() => ClosedDialogs++;
    public void CloseAllDialogs() => ClosedDialogs++;
}

/// <summary>
/// Records each alert and answers questions with Answer.
/// </summary>
public class TestAlertService : IXAlertService, ITextInputDialog
{
    public List<string> Messages { get; } = new();
    public bool Answer { get; set; } = true;

    private Task<bool> Record(string msg) { lock (Messages) Messages.Add(msg); return Task.FromResult(Answer); }
    public Task ShowInfo(string msg, string title = null) => Record(msg);
    public Task ShowError(string msg, string title = null) => Record(msg);
    public Task ShowWarning(string msg, string title = null) => Record(msg);
    public Task<bool> ShowQuestionYesNo(string msg, string title) => Record(msg);
    public async Task<bool?> ShowQuestionYesNoCancel(string msg, string title) => await Record(msg);
    public Task<bool> ShowQuestionOKCancel(string msg, string title) => Record(msg);
    public Task<bool> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText) => Record(msg);
    public Task<bool> ShowAlert(string msg, string title, string actionButtonText, string closeButtonText) => Record(msg);
    public Task<string> ShowTextInput(string title, string hint = null, string initialValue = null) => Task.FromResult(initialValue);
}

/// <summary>
/// Runs sync and scheduling in process, one after another, as 033 XBackgroundTaskRunner does with
/// its serial job service.
/// </summary>
public class TestBackgroundTaskRunner : IXBackgroundTaskRunner
{
    private readonly SemaphoreSlim _lock = new(1, 1);
    private Task _lastSync = Task.CompletedTask;
    private Task _lastScheduling = Task.CompletedTask;

    public Task<AllSyncResults> RunSyncTask(SyncParam syncParam)
    {
        var task = Locked(() => XDependencyService.Get<SyncManager>()._SyncEx(syncParam));
        _lastSync = task;
        return task;
    }

    public Task WaitForLastSyncFinished() => _lastSync;

    public Task RunSyncLockedAction(Action action) => Locked(() => { action(); return Task.FromResult(0); });

    public Task RunSchedulingTask(CancellationToken cancellationToken)
    {
        var task = XDependencyService.Get<ScheduleManager>()._UpdateSchedulingEx(cancellationToken);
        _lastScheduling = task;
        return task;
    }

    public Task WaitForLastSchedulingFinished() => _lastScheduling;

    private async Task<T> Locked<T>(Func<Task<T>> work)
    {
        await _lock.WaitAsync();
        try { return await work(); }
        finally { _lock.Release(); }
    }
}

public class TestReminderNotificationScheduler : IXReminderNotificationScheduler
{
    public List<ICalendarItem> Scheduled { get; private set; } = new();
    public Task Schedule(List<ICalendarItem> notificationAppointments) { Scheduled = notificationAppointments; return Task.CompletedTask; }
}

public class TestWidgetScheduler : IXWidgetScheduler
{
    public int Count { get; private set; }
    public void Schedule() => Count++;
}

public class TestBadgeManager : IXBadgeManager
{
    public int? Count { get; private set; }
    public void SetBadgeCount(int count) => Count = count;
}

public class TestBackgroundSyncTaskScheduler : IXBackgroundSyncTaskScheduler
{
    public int? IntervalInMinutes { get; private set; }
    public void ScheduleSyncTask(int syncIntervalInMinutes) => IntervalInMinutes = syncIntervalInMinutes;
    public void UnscheduleSyncTask() => IntervalInMinutes = null;
}

public class TestPushNotifications : IXPushNotifications
{
    public byte GetNotificationServicesType() => 1;
    public string GetDeviceNotificationUri() => null;
}

/// <summary>
/// The GUI thread is the calling thread here.
/// </summary>
public class TestMainThread : IMainThread
{
    public void RunAsyncOnGuiThreadNoWait(Action action) => action();
    public Task RunAsyncOnGuiThread(Action action) { action(); return Task.CompletedTask; }
}

/// <summary>
/// Timers never fire by themselves in the tests.
/// </summary>
public class TestTimers : ITimers
{
    public IDisposable Start(int intervalSec, Action trigger) => new CancellationTokenSource();
}

public class TestApplicationThemes : IApplicationThemes
{
    public ApplicationThemeType Theme { get; private set; } = ApplicationThemeType.Light;
    public ApplicationThemeType GetCurrentSystemTheme() => ApplicationThemeType.Light;
    public void SetTheme(ApplicationThemeType applicationTheme) => Theme = applicationTheme;
}

public class TestClipboardHelper : IClipboardHelper
{
    public string Text { get; private set; }
    public void AddText(string text) => Text = text;
}

/// <summary>
/// Where the One Task app's event store would be (a content provider on Android).
/// </summary>
public class FolderEventStoreLocator(string folder) : PrideTia.Apps.EventStore.IEventStoreLocator
{
    public string GetDatabaseFilePath(string databaseName) => Path.Combine(folder, databaseName);
}

public class TestEmojiSupport : IEmojiSupport
{
    public bool IsEmojiSupported(string emoji) => true;
}

/// <summary>
/// Collects what reaches the global exception handler, so a test sees errors the app would only
/// log.
/// </summary>
public class TestExceptionPlugin : IExceptionHandlerPlugin
{
    public static List<Exception> Errors { get; } = new();
    public void Handle(ExceptionInfo exceptionInfo) { lock (Errors) Errors.Add(exceptionInfo.Exception); }
}
