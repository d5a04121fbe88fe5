/*
 * Drives the calendar's view models inside the full app container, built by a lifecycle controller
 * subclass that replaces each Android service with an in-memory or recording test double. Each
 * test gets a fresh temp folder, starts the app and loads accounts, and Dispose deletes the folder
 * and then fails the test on any exception the global handler collected. Accounts come from an
 * in-memory provider whose server is a static dictionary, and they are set up through the same
 * setup dialog view model the app uses. The navigation double records each dialog, and Eventually
 * polls for work that was started without an await. Background sync runs in process under a
 * one-slot semaphore. A separate class exercises the startup message service against a local HTTP
 * listener.
 */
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
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using XCalendarApp.ApplicationControl;
using XCalendarApp.ApplicationControl.ApplicationServices;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.ApplicationControl.Commands.Appointment;
using XCalendarApp.ApplicationControl.Data;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Notifications;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Model;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using XCalendarApp.ViewModels;
using XCalendarApp.ViewModels.Dialogs.Accounts;
using XCalendarApp.ViewModels.Dialogs.Settings;
using XCalendarApp.ViewModels.Main;
using XCalendarApp.ViewModels.Views.AppointmentView;
using XCalendarApp.ViewModels.Views.DayView;
using XCalendarApp.ViewModels.Views.ListView;
using XCalendarApp.ViewModels.Views.MonthView;
using XCalendarApp.ViewModels.Views.MonthView.MonthDayPopup;
using XCalendarApp.ViewModels.Views.SearchView;
using XCalendarApp.ViewModels.Views.YearView;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The view models and services as the screens call them, in the container the app builds
/// (PrideTia.Apps.ViewModels PrideTiaAppLifecycleController.OnStartup through XCalendarApp.ViewModels CalendarAppLifecycleController), with
/// the platform parts Android fills given by the tests below.
/// </summary>
public class ViewModelTests : IDisposable
{
    /// <summary>
    /// xUnit creates a new instance for each test, so each test gets its own folder.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-vm").FullName;
    private readonly TestAppLifecycleController _app;

    public ViewModelTests()
    {
        // The folder passed here holds this app instance's files, its analytics cache and its
        // event store, as the controller's overrides below show.
        _app = new TestAppLifecycleController(_folder);
        _app.OnStartup("test");
        // As the main screen does after it is shown (PrideTia.Apps.ViewModels AfterShowMain).
        _app.LoadAccounts(new TimeoutLogger()).GetAwaiter().GetResult();
    }

    public void Dispose()
    {
        // The folder is deleted before the error check, because the assertion throws on failure
        // and the folder would otherwise be left behind.
        Directory.Delete(_folder, true);
        // Errors the app only reports (async void commands, background work) fail the test too.
        var errors = TestExceptionPlugin.Take();
        // Take also empties the static list, so errors from this test cannot fail the next one;
        // the failure message lists every collected exception.
        Assert.True(errors.Count == 0, string.Join(Environment.NewLine, errors));
    }

    /// <summary>
    /// Resolves through the same static locator that the background task runner double uses.
    /// </summary>
    private static T Get<T>() where T : class => XDependencyService.Get<T>();

    /// <summary>
    /// The cast throws InvalidCastException if a navigation manager other than the test double is
    /// registered.
    /// </summary>
    private static TestNavigationManager Navigator => (TestNavigationManager)Get<INavigationManager>();

    [Fact]
    public async Task AddAccount_OffersTheAccountTypes_AndAWebCalFeedReachesSetup()
    {
        var main = new MainVM();

        // Accounts menu with no account yet: add one. The test launcher can open One Task, so
        // its account type comes last.
        main.Menu.OnAccountsCommand();
        // The dialog view model comes from its static factory and is awaited here, not taken from
        // the navigator.
        var choose = await ChooseAccountDialogVM.Create();
        // Assert.Equal compares the sequences element by element, so a reordered list fails just
        // as a missing type does.
        Assert.Equal(
            new[] { AccountType.Google, AccountType.MicrosoftGraph, AccountType.iCloud, AccountType.Exchange, AccountType.CalDAV, AccountType.WebCal,
                AccountType.Yahoo, AccountType.GMX, AccountType.MailboxOrg, AccountType.Nextcloud, AccountType.Synology, AccountType.OwnCloud, AccountType.TaskApp },
            choose.Accounts.Select(a => a.AccountType));

        // Each offered type has its provider's connect dialog (the OAuth ones prepare their
        // sign-in first). One Task's single sign-on dialog connects as soon as it exists, so it
        // is left out here.
        foreach (var type in choose.Accounts.Select(a => a.AccountType).Where(t => t != AccountType.TaskApp))
        {
            // The second argument is null; every type must still yield a dialog, and a null result
            // fails the assertion.
            Assert.NotNull(await ConnectAccountDialogBaseVM.CreateConnectAccountDialogVM(type, null));
        }

        // Selecting the entry shows its connect dialog without returning it, so the test polls the
        // navigator for it.
        choose.Accounts.Single(a => a.AccountType == AccountType.WebCal).OnSelectCommand();
        var connect = await Eventually(() => Navigator.Last<ConnectWebCalAccountDialogVM>());
        connect.OnConnectCommand("https://webcal.test/holidays.ics");

        // The dialog shows an error text when connecting fails; otherwise setup follows.
        await Eventually(() => Navigator.Last<SetupAccountDialogVM>() != null || !string.IsNullOrEmpty(connect.StatusText));
        // The status text is checked before the setup dialog is used, so a failed connect fails
        // the test with its error text as the message.
        Assert.True(string.IsNullOrEmpty(connect.StatusText), connect.StatusText);
        var setup = Navigator.Last<SetupAccountDialogVM>();
        // The feed must produce exactly one calendar, and that calendar must be set to display.
        var calendar = Assert.Single(setup.Calendars);
        Assert.True(calendar.Display);
    }

    [Fact]
    public async Task RemindersSettings_WritesTheDefaultReminder_ThatANewAppointmentGets()
    {
        await AddAccount("anna");
        var main = new MainVM();
        main.Menu.OnSettingsCommand();
        // The settings command shows its dialog synchronously, so the last shown view model is
        // read without waiting.
        Assert.IsType<OptionsSettingsDialogVM>(Navigator.Shown.Last());

        // A fresh dialog starts at the 15-minute default.
        var settings = new RemindersSettingsDialogVM();
        Assert.Equal(15, settings.SelectedDefaultReminderTime.Minutes);
        // Setting the property writes through to ApplicationSettings with no save call, as the
        // next two checks show.
        settings.SelectedDefaultReminderTime = settings.DefaultReminderTimes.Single(t => t.Minutes == 60);

        Assert.Equal(60, Get<ApplicationSettings>().DefaultAppointmentReminderInMinutes);
        // A second, new dialog reads the stored 60 back.
        Assert.Equal(60, new RemindersSettingsDialogVM().SelectedDefaultReminderTime.Minutes);
        main.OnAddAppointmentCommand();
        // The add command shows the appointment dialog asynchronously, so the test polls for it.
        var dialog = await Eventually(() => Navigator.Last<AppointmentVM>());
        Assert.Equal(60, dialog.Details.ReminderSelected.Minutes);
    }

    [Fact]
    public async Task MenuSync_ReachesEveryAccount_AndSchedulesTheReminders()
    {
        // Each AddAccount returns only after that account's first sync has finished.
        var anna = await AddAccount("anna");
        var bert = await AddAccount("bert");
        var main = new MainVM();
        // The four appointments are a reminder tomorrow, a reminder in five days, one without a
        // reminder and one 40 days out; only the first two fall within the 32-day reminder window
        // checked below.
        AddAppointment(anna, "Team lunch", AppDate.Today.AddDays(1), 12, reminder: 15);
        AddAppointment(bert, "Dentist", AppDate.Today.AddDays(5), 9, reminder: 60);
        AddAppointment(bert, "No reminder", AppDate.Today.AddDays(2), 9);
        AddAppointment(bert, "Too far", AppDate.Today.AddDays(40), 9, reminder: 15);
        // Any sync started by the saves is awaited first, and the record lists are then cleared,
        // so only the calendars from the menu sync are counted.
        await Get<IXBackgroundTaskRunner>().WaitForLastSyncFinished();
        anna.SyncedCalendars.Clear();
        bert.SyncedCalendars.Clear();
        // The scheduler double keeps only the last list passed to Schedule.
        var scheduler = (TestReminderNotificationScheduler)Get<IXReminderNotificationScheduler>();

        // The command returns no task; waiting on the runner covers this sync only if it goes
        // through RunSyncTask, which records each task it starts.
        main.Menu.OnSyncCommand();

        await Get<IXBackgroundTaskRunner>().WaitForLastSyncFinished();
        // Each account has one calendar, Home, so a single sync adds one entry; two entries would
        // mean the account was synced twice.
        Assert.Equal(new[] { "Home" }, anna.SyncedCalendars);
        Assert.Equal(new[] { "Home" }, bert.SyncedCalendars);

        // After the sync the reminders of the next 32 days are scheduled, earliest first.
        Assert.Equal(new[] { "Team lunch", "Dentist" }, scheduler.Scheduled.Select(i => i.Subject));
        // The same two items are queried from ScheduleManager directly, so the scheduled list and
        // the query must agree.
        Assert.Equal(new[] { "Team lunch", "Dentist" },
            Get<ScheduleManager>().GetNotificationReminderAppointments(UtcDateTime.Now).Select(i => i.Subject));
        // The badge double's Count stays null until SetBadgeCount is called, so this assertion
        // also requires that the badge was set, to zero.
        Assert.Equal(0, ((TestBadgeManager)Get<IXBadgeManager>()).Count);
    }

    [Fact]
    public void ListView_TellsApartDaysThatDifferOnlyInTheAnswerToAnInvite()
    {
        // Both lists use the same item id, so the answer to the invite is the only difference
        // between them.
        var id = new UniqueModelID();
        // As ListVM builds them, and as its Days setter compares the old days with the new.
        ListDayVMList Days(RsvpType answer) => new()
        {
            new ListDayVM { Date = AppDate.Today, CalendarItems = new() { new ListCalendarItemVM { UniqueModelID = id, Day = AppDate.Today, Text = "Review", RsvpStatus = answer } } },
        };

        // If list equality ignored RsvpStatus, these two lists would compare equal and the
        // setter's comparison would find no change.
        Assert.False(Days(RsvpType.NotReplied).Equals(Days(RsvpType.Accept)));
    }

    [Fact]
    public void DayPopup_StopsFollowingTheModel_OnceClosed()
    {
        var popup = new MonthDayPopupVM(AppDate.Today);
        // The list reference is captured before disposal, so Assert.Same below shows it was not
        // replaced.
        var items = popup.CalendarItems;

        // As MonthDayPopupDialogFragment does when its view is destroyed, then a filter change.
        popup.Dispose();
        // Adding an excluded category changes the filter on the shared model; a popup still
        // listening would rebuild its items.
        Get<IModel>().ViewSettings.ExcludedCategories.Add(1);

        Assert.Same(items, popup.CalendarItems);
    }

    /// <summary>
    /// An account created and set up as the connect dialogs end (XCalendarApp.ViewModels VMCreateOrReconnectAccount:
    /// create, then SetupAccountDialogVM, whose Done adds it).
    /// </summary>
    private async Task<MemoryAccount> AddAccount(string user)
    {
        // MemoryAccount is registered as transient, so each call creates a new account object.
        var account = Get<MemoryAccount>();
        await account.Create(new AccountSecurityInfo { UserName = user }, new AccountOptionsBase());
        var setup = new SetupAccountDialogVM(account, isNewAccount: true);
        // Finishing setup adds the account without returning a task, so the test polls for the
        // account in the list and for the added dialog, then waits for the first sync.
        setup.OnFinishCommand();
        await Eventually(() => Get<IMediator>().Send<GetAccountsQuery, List<IAccount>>(new GetAccountsQuery()).Contains(account));
        await Eventually(() => Navigator.Last<AccountAddedDialogVM>());
        await Get<IXBackgroundTaskRunner>().WaitForLastSyncFinished();
        return account;
    }

    private static void AddAppointment(MemoryAccount account, string subject, AppDate day, int hour, int? reminder = null)
    {
        // The returned id is discarded. Single throws unless the account has exactly one calendar.
        // Hour must be at most 22 so that the end hour, one later, is still valid.
        Get<IMediator>().Send<SaveAppointmentCommand, UniqueModelID>(new SaveAppointmentCommand
        {
            Appointment = new SaveAppointmentData
            {
                Calendar = account.Calendars.Single(),
                Subject = subject,
                StartDateTime = new TZDateTime(day.Year, day.Month, day.Day, hour, 0, 0),
                EndDateTime = new TZDateTime(day.Year, day.Month, day.Day, hour + 1, 0, 0),
                ReminderMinutesBeforeStart = reminder,
                RecurrenceType = RecurrenceType.None,
            }
        });
    }

    /// <summary>
    /// Waits for work the view models start without awaiting it (async void commands, background
    /// loads).
    /// </summary>
    private static async Task<T> Eventually<T>(Func<T> value)
    {
        // 200 tries 25 ms apart give roughly five seconds before the TimeoutException.
        for (var i = 0; i < 200; i++)
        {
            var result = value();
            // A bool result counts once it is true; any other result counts once it is not null,
            // so Last<T>() waits until a view model of that type has been shown.
            if (result is bool b ? b : result != null)
                return result;
            await Task.Delay(25);
        }
        throw new TimeoutException("Condition not reached");
    }
}

/// <summary>
/// The app's lifecycle with the Android registrations (XCalendarApp.Native.Droid DroidAppLifeCycleController) replaced
/// by the test platform.
/// </summary>
public class TestAppLifecycleController(string folder) : CalendarAppLifecycleController(false)
{
    protected override Guid ApplicationGuid => new("5b0bcd69-52a4-4f4b-9c39-1c0fbdc0b6a4");
    protected override OSType OsType => OSType.Android;
    protected override string AnalyticsConfigCacheDirPath => folder;

    /// <summary>
    /// Each platform service the app would get from Android is replaced by a double, except the
    /// time zone helper, which is the real Android one, as in the time zone tests.
    /// </summary>
    protected override void ConfigurePlatformCommonServices(IServiceCollection services)
    {
        services.AddCalendarCommonServices();
        services.AddSingleton<IAppSettings, TestAppSettings>();
        services.AddSingleton<ILogWriter, TestLogWriter>();
        services.AddSingleton<XCalendarApp.Common.Logging.IXLogger, TestXLogger>();
        services.AddSingleton<IDeviceInfo, TestDeviceInfo>();
        services.AddSingleton<INetworkConnectivity, TestNetworkConnectivity>();
        services.AddSingleton<XCalendarApp.Common.Net.IXNetworkConnectivity, TestXNetworkConnectivity>();
        services.AddSingleton<IHttpMessageHandlerFactory, TestHttpMessageHandlerFactory>();
        // Files and, below, the event store both live in the per-test folder that Dispose deletes.
        services.AddSingleton<IFileHelper>(new TestFileHelper(folder));
        services.AddSingleton<IXTimeZoneHelper, XCalendarApp.Common.Droid.Timezones.XTimeZoneHelper>();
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
        // Registering the collecting plugin here routes reported exceptions into the static list
        // that Dispose checks.
        services.AddSingleton<IExceptionHandlerPlugin, TestExceptionPlugin>();
    }

    protected override void ConfigurePlatformApplicationServices(IServiceCollection services)
    {
        services.AddSingleton<IXBackgroundSyncTaskScheduler, TestBackgroundSyncTaskScheduler>();
        services.AddSingleton<IXBadgeManager, TestBadgeManager>();
        services.AddSingleton<XCalendarApp.Common.CalendarPushNotifications.IXPushNotifications, TestPushNotifications>();
        services.AddSingleton<IXWidgetScheduler, TestWidgetScheduler>();
        services.AddSingleton<IXReminderNotificationScheduler, TestReminderNotificationScheduler>();
        services.AddSingleton<INavigationManager, TestNavigationManager>();
        services.AddSingleton<IXBackgroundTaskRunner, TestBackgroundTaskRunner>();
        services.AddBraneLinLicenseServices("https://127.0.0.1:1/license_config.json",
            "{\"LanguageConfigurations\":[{\"Language\":\"nl\",\"LicensingFrom\":\"2020-01-01T00:00:00\"},{\"Language\":\"*\",\"LicensingFrom\":\"2099-01-01T00:00:00\"}]}", "premium");
        services.AddSingleton<IInAppBilling, InAppBillingImplementation>();
        services.AddSingleton<IXAlertService, TestAlertService>();
        // The two registrations resolve to two separate singleton instances, so setting Answer on
        // one does not affect the other.
        services.AddSingleton<ITextInputDialog, TestAlertService>();
        services.AddStartupMessage("https://127.0.0.1:1/startup_message.json");
        // The tests' own provider (below), registered as a provider registers its account.
        services.AddSqlStorageManager<MemoryCalendar, TestCalendarItem, MemoryAppointment, MemoryEvent, TestContacts, TestContact, string, MemoryAppointmentDbData>();
        // Transient, so AddAccount gets a new account each time while the static server dictionary
        // stays shared.
        services.AddTransient<MemoryAccount>();
    }
}

/// <summary>
/// Records what the app shows; a dialog shown and waited for returns at once, as if closed.
/// </summary>
public class TestNavigationManager : INavigationManager
{
    /// <summary>
    /// Every member locks the list, because shows can come from other threads while a test is
    /// polling Last.
    /// </summary>
    public List<IVM> Shown { get; } = new();

    /// <summary>
    /// Returns the most recently shown view model of type T, or null when there is none, which
    /// Eventually treats as not reached yet.
    /// </summary>
    public T Last<T>() { lock (Shown) return Shown.OfType<T>().LastOrDefault(); }

    public void Show(IVM vm) { lock (Shown) Shown.Add(vm); }
    /// <summary>
    /// Returns a completed task, so a caller waiting for the dialog continues at once.
    /// </summary>
    public Task ShowAndWait(IDialogVM vm) { Show(vm); return Task.CompletedTask; }
    /// <summary>
    /// Closing does nothing, so Shown keeps every dialog that was ever shown.
    /// </summary>
    public void CloseDialog() { }
    public void CloseAllDialogs() { }
}

/// <summary>
/// Records each alert and answers questions with Answer.
/// </summary>
public class TestAlertService : IXAlertService, ITextInputDialog
{
    public List<string> Messages { get; } = new();
    public bool Answer { get; set; } = true;

    /// <summary>
    /// Every alert kind records its text and returns Answer; the plain alerts ignore the bool.
    /// </summary>
    private Task<bool> Record(string msg) { lock (Messages) Messages.Add(msg); return Task.FromResult(Answer); }
    public Task ShowInfo(string msg, string title = null) => Record(msg);
    public Task ShowError(string msg, string title = null) => Record(msg);
    public Task ShowWarning(string msg, string title = null) => Record(msg);
    public Task<bool> ShowQuestionYesNo(string msg, string title) => Record(msg);
    /// <summary>
    /// Never returns null, so a caller's cancel branch is not reached.
    /// </summary>
    public async Task<bool?> ShowQuestionYesNoCancel(string msg, string title) => await Record(msg);
    public Task<bool> ShowQuestionOKCancel(string msg, string title) => Record(msg);
    public Task<bool> ShowQuestion(string msg, string title, string trueButtonText, string falseButtonText) => Record(msg);
    public Task<bool> ShowAlert(string msg, string title, string actionButtonText, string closeButtonText) => Record(msg);
    /// <summary>
    /// Returns the initial value unchanged and records nothing in Messages.
    /// </summary>
    public Task<string> ShowTextInput(string title, string hint = null, string initialValue = null) => Task.FromResult(initialValue);
}

/// <summary>
/// Runs sync and scheduling in process, one after another, as XCalendarApp.Native.Droid XBackgroundTaskRunner does with
/// its serial job service.
/// </summary>
public class TestBackgroundTaskRunner : IXBackgroundTaskRunner
{
    /// <summary>
    /// One slot, so syncs and locked actions never overlap; a failing work item still releases the
    /// slot in Locked.
    /// </summary>
    private readonly SemaphoreSlim _lock = new(1, 1);
    /// <summary>
    /// Every sync task started is kept; tasks that have already finished just complete at once in a
    /// later wait.
    /// </summary>
    private readonly List<Task> _syncs = new();
    private Task _lastScheduling = Task.CompletedTask;

    public Task<AllSyncResults> RunSyncTask(SyncParam syncParam)
    {
        // The sync may already be running when it is recorded; if it fails, the exception surfaces
        // when WaitForLastSyncFinished is awaited.
        var task = Locked(() => XDependencyService.Get<SyncManager>()._SyncEx(syncParam));
        lock (_syncs) _syncs.Add(task);
        return task;
    }

    /// <summary>
    /// Waits for every sync started so far.
    /// </summary>
    public Task WaitForLastSyncFinished()
    {
        // The copy is taken under the lock, so syncs added while the wait is in progress are not
        // included and the list can keep changing.
        lock (_syncs) return Task.WhenAll(_syncs.ToList());
    }

    /// <summary>
    /// Runs under the same semaphore, so the action waits for a running sync to finish.
    /// </summary>
    public Task RunSyncLockedAction(Action action) => Locked(() => { action(); return Task.FromResult(0); });

    public Task RunSchedulingTask(CancellationToken cancellationToken)
    {
        // Scheduling runs outside the semaphore, and only the latest scheduling task is kept for
        // waiting.
        var task = XDependencyService.Get<ScheduleManager>()._UpdateSchedulingEx(cancellationToken);
        _lastScheduling = task;
        return task;
    }

    public Task WaitForLastSchedulingFinished() => _lastScheduling;

    private async Task<T> Locked<T>(Func<Task<T>> work)
    {
        // The slot is taken before the try, so Release only ever runs after a successful wait.
        await _lock.WaitAsync();
        try { return await work(); }
        finally { _lock.Release(); }
    }
}

public class TestReminderNotificationScheduler : IXReminderNotificationScheduler
{
    public List<ICalendarItem> Scheduled { get; private set; } = new();
    /// <summary>
    /// Replaces the list instead of appending to it, so Scheduled shows only the latest scheduling.
    /// </summary>
    public Task Schedule(List<ICalendarItem> notificationAppointments) { Scheduled = notificationAppointments; return Task.CompletedTask; }
}

public class TestWidgetScheduler : IXWidgetScheduler
{
    public int Count { get; private set; }
    public void Schedule() => Count++;
}

public class TestBadgeManager : IXBadgeManager
{
    /// <summary>
    /// Null means SetBadgeCount has never been called.
    /// </summary>
    public int? Count { get; private set; }
    public void SetBadgeCount(int count) => Count = count;
}

public class TestBackgroundSyncTaskScheduler : IXBackgroundSyncTaskScheduler
{
    /// <summary>
    /// Null before any scheduling and again after UnscheduleSyncTask.
    /// </summary>
    public int? IntervalInMinutes { get; private set; }
    public void ScheduleSyncTask(int syncIntervalInMinutes) => IntervalInMinutes = syncIntervalInMinutes;
    public void UnscheduleSyncTask() => IntervalInMinutes = null;
}

public class TestPushNotifications : XCalendarApp.Common.CalendarPushNotifications.IXPushNotifications
{
    public byte GetNotificationServicesType() => 1;
    public string GetDeviceNotificationUri() => null;
}

/// <summary>
/// The GUI thread is the calling thread here.
/// </summary>
public class TestMainThread : IMainThread
{
    /// <summary>
    /// Both methods run the action inline on the calling thread, so an exception it throws reaches
    /// the caller directly rather than through a task.
    /// </summary>
    public void RunAsyncOnGuiThreadNoWait(Action action) => action();
    public Task RunAsyncOnGuiThread(Action action) { action(); return Task.CompletedTask; }
}

/// <summary>
/// Timers never fire by themselves in the tests.
/// </summary>
public class TestTimers : ITimers
{
    /// <summary>
    /// The returned disposable cancels nothing that uses the trigger; the trigger is never called.
    /// </summary>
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
/// The calendar's own view of the network (XCalendarApp.Common.Droid XNetworkConnectivity on Android).
/// </summary>
public class TestXNetworkConnectivity : XCalendarApp.Common.Net.IXNetworkConnectivity
{
    /// <summary>
    /// Always reports internet access, so code paths that depend on the network run.
    /// </summary>
    public XCalendarApp.Common.Net.XNetworkConnectivityStatus GetStatus() => XCalendarApp.Common.Net.XNetworkConnectivityStatus.InternetAccess;
}

/// <summary>
/// The calendar's own log file (XCalendarApp.Common.Droid XLogger on Android).
/// </summary>
public class TestXLogger : XCalendarApp.Common.Logging.IXLogger
{
    /// <summary>
    /// Static, so the content is shared by every instance and by all tests in the process; each
    /// member locks it.
    /// </summary>
    public static System.Text.StringBuilder Content { get; } = new();
    public void Clear() { lock (Content) Content.Clear(); }
    public void Log(string message) { lock (Content) Content.AppendLine(message); }
    public string GetAllContent() { lock (Content) return Content.ToString(); }
}

/// <summary>
/// Where the One Task app's event store would be (a content provider on Android).
/// </summary>
public class FolderEventStoreLocator(string folder) : PrideTia.Apps.EventStore.IEventStoreLocator
{
    /// <summary>
    /// The database file sits directly in the test folder under its own name.
    /// </summary>
    public string GetDatabaseFilePath(string databaseName) => Path.Combine(folder, databaseName);
}

public class TestEmojiSupport : IEmojiSupport
{
    public bool IsEmojiSupported(string emoji) => true;
}

/// <summary>
/// Collects what reaches the global exception handler, so a test sees errors the app would only
/// log. The handler is resolved once per process (BraneLin.Apps.Common GlobalExceptionHandler), so the list is
/// static.
/// </summary>
public class TestExceptionPlugin : IExceptionHandlerPlugin
{
    private static readonly List<Exception> Errors = new();

    /// <summary>
    /// Handle and Take both lock the list, because reports can arrive from any thread.
    /// </summary>
    public void Handle(ExceptionInfo exceptionInfo) { lock (Errors) Errors.Add(exceptionInfo.Exception); }

    public static List<Exception> Take()
    {
        lock (Errors)
        {
            // Copying and clearing happen under one lock, so an error reported in between is
            // neither lost nor taken twice.
            var errors = Errors.ToList();
            Errors.Clear();
            return errors;
        }
    }
}

// A provider whose server is a dictionary: what the sync and the appointment dialog need of an
// account, without a network.
public class MemoryEvent
{
    public string Id { get; set; }
}

public class MemoryAppointmentDbData : AppointmentDbData<MemoryEvent>
{
}

public class MemoryAppointment : CachedAppointment<MemoryEvent>
{
    private const AppointmentSupportedType All = AppointmentSupportedType.Edit | AppointmentSupportedType.Delete;
    public override string ReadOnlyReason => null;
    public override AppointmentSupportedType Enabled => All;
    protected override AppointmentSupportedType OccurrenceEnabled => All;
    /// <summary>
    /// Fields are read back from the shared server by event id; an id that is missing there throws
    /// KeyNotFoundException.
    /// </summary>
    protected override CachedAppointmentFields MapToAppointmentFieldValues(MemoryEvent value) => MemoryAccount.Server[value.Id];
    /// <summary>
    /// Exposes the current field values so that the account can put them on the server.
    /// </summary>
    public CachedAppointmentFields Fields => CurrentFieldValues;
}

public class MemoryCalendar : CachedCalendar<TestCalendarItem, MemoryAppointment, MemoryEvent>
{
    public override bool IsAddAllowed => true;
    public override int? DefaultReminderMinutesBeforeStart => null;
    public override AppointmentSupportedType Supported => AppointmentSupportedType.Edit | AppointmentSupportedType.Delete | AppointmentSupportedType.Subject |
        AppointmentSupportedType.StartEndDateTime | AppointmentSupportedType.WholeDay | AppointmentSupportedType.Location | AppointmentSupportedType.Reminder |
        AppointmentSupportedType.Description | AppointmentSupportedType.RecurrencePattern | AppointmentSupportedType.CategoryColor;
    public override bool HasChanged(TestCalendarItem lastProviderCalendarItem) => false;
}

public class MemoryAccount(IServiceProvider serviceProvider, IStorageManager<MemoryCalendar, TestCalendarItem, MemoryAppointment, MemoryEvent, TestContact, string> storageManager,
    IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
    : AccountProviderBase<MemoryCalendar, TestCalendarItem, MemoryAppointment, MemoryEvent, TestContacts, TestContact, string, MemoryAppointmentDbData, AccountOptionsBase>(
        serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
{
    /// <summary>
    /// The server's appointments, shared by all accounts of the test run, by provider id.
    /// </summary>
    public static System.Collections.Concurrent.ConcurrentDictionary<string, CachedAppointmentFields> Server { get; } = new();

    /// <summary>
    /// The calendars each sync of this account received.
    /// </summary>
    public List<string> SyncedCalendars { get; } = new();

    public override AccountType AccountType => AccountType.CalDAV;

    /// <summary>
    /// Id and description are the user name and the address is user name plus localhost; the check
    /// never fails.
    /// </summary>
    protected override Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo) =>
        Task.FromResult(new ProviderAccountInfo { ProviderAccountEMail = accountSecurityInfo.UserName + "@localhost", ProviderAccountID = accountSecurityInfo.UserName, DefaultAccountDescription = accountSecurityInfo.UserName });

    /// <summary>
    /// Each account gets the same single Home calendar, which AddAppointment's Single() and the
    /// sync checks rely on.
    /// </summary>
    protected override Task<ProviderCalendarList<TestCalendarItem>> GetProviderCalendarList() =>
        Task.FromResult(new ProviderCalendarList<TestCalendarItem>
        {
            new ProviderCalendarInfo<TestCalendarItem> { CalendarID = "home", Name = "Home", DefaultCategoryID = 1, ProviderItem = new TestCalendarItem { Name = "Home" } }
        });

    protected override Task<MemoryEvent> SyncSendAppointmentAddToProvider(MemoryAppointment appointment)
    {
        // A new GUID becomes the event id, and the appointment's Fields object is stored under it.
        var item = new MemoryEvent { Id = Guid.NewGuid().ToString() };
        Server[item.Id] = appointment.Fields;
        return Task.FromResult(item);
    }

    protected override Task<MemoryEvent> SyncSendAppointmentUpdateToProvider(MemoryAppointment appointment)
    {
        // An update overwrites the entry under the existing event id.
        Server[appointment.ProviderItem.Id] = appointment.Fields;
        return Task.FromResult(appointment.ProviderItem);
    }

    protected override Task SyncSendAppointmentDeleteFromProvider(MemoryAppointment appointment)
    {
        // TryRemove also succeeds quietly when the id is already gone.
        Server.TryRemove(appointment.ProviderItem.Id, out _);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Occurrence changes and deletions are accepted without being stored.
    /// </summary>
    protected override Task SyncSendAppointmentOccurrenceUpdateToProvider(MemoryAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields) => Task.CompletedTask;
    protected override Task SyncSendAppointmentOccurrenceDeleteFromProvider(MemoryAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields) => Task.CompletedTask;

    protected override Task SyncReceiveCalendarFromProvider(MemoryCalendar cachedCalendar, SyncResult syncResult)
    {
        // Records the name of each calendar a sync receives; one sync of one account adds one
        // entry.
        lock (SyncedCalendars) SyncedCalendars.Add(cachedCalendar.Name);
        return Task.CompletedTask;
    }

    protected override Task SyncReceiveContactsFromProvider(SyncResult syncResult) => Task.CompletedTask;

    /// <summary>
    /// A null item gives a null id.
    /// </summary>
    public override string GetProviderItemID(MemoryEvent item) => item?.Id;
    public override string GetProviderItemLastUpdated(MemoryEvent item) => null;
    public override string GetProviderItemID(string item) => item;
    public override string GetProviderItemLastUpdated(string item) => null;
}

/// <summary>
/// BraneLin.StartupMessage StartupMessageService against a config file served here, as the app registers it.
/// </summary>
public class StartupMessageTests
{
    private static (TestAlertService Alert, Func<Task> ShowIfNecessary) Start(string json)
    {
        // Binding to port 0 lets the system pick a free port; the listener is stopped so that
        // HttpListener can take that port.
        var free = new System.Net.Sockets.TcpListener(System.Net.IPAddress.Loopback, 0);
        free.Start();
        var prefix = $"http://127.0.0.1:{((System.Net.IPEndPoint)free.LocalEndpoint).Port}/";
        free.Stop();
        var listener = new System.Net.HttpListener();
        listener.Prefixes.Add(prefix);
        listener.Start();
        // Answers every request with the same JSON until the listener stops; the loop task is not
        // awaited.
        _ = Task.Run(async () =>
        {
            while (listener.IsListening)
            {
                var context = await listener.GetContextAsync();
                var body = System.Text.Encoding.UTF8.GetBytes(json);
                await context.Response.OutputStream.WriteAsync(body);
                context.Response.Close();
            }
        });
        var services = TestPlatform.CommonServices();
        services.AddSingleton<IAppLauncher, TestAppLauncher>();
        services.AddSingleton<IXAlertService, TestAlertService>();
        services.AddSingleton<BraneLin.Apps.Common.Localization.ILocalization, TestLocalization>();
        // The service reads its config from the local listener instead of a remote server.
        services.AddStartupMessage(prefix + "startup_message_config_android.json");
        var sp = TestPlatform.Start(services);
        var service = sp.GetRequiredService<PrideTia.Apps.ViewModels.Dialogs.Startup.IStartupMessageService>();
        // Returns the alert double, which records the shown message text, along with the service's
        // show method.
        return ((TestAlertService)sp.GetRequiredService<IXAlertService>(), service.ShowIfNecessary);
    }

    /// <summary>
    /// Builds a config with a single message; the id is inserted without escaping, so it must not
    /// contain quotes.
    /// </summary>
    private static string Message(string id, bool showAlways, string language = "*", bool isActive = true) =>
        "{\"Messages\":[{\"Id\":\"" + id + "\",\"IsActive\":" + (isActive ? "true" : "false") + ",\"Language\":\"" + language + "\",\"ShowAlways\":" + (showAlways ? "true" : "false") +
        ",\"Title\":\"News\",\"MessageText\":\"Message " + id + "\",\"ActionText\":\"\",\"ActionLink\":\"\"}]}";

    [Fact]
    public async Task StartupMessage_IsShownOnce()
    {
        var (alert, showIfNecessary) = Start(Message("m1", showAlways: false));

        // Both calls use the same service provider, so the second call sees that the first one
        // already showed the message.
        await showIfNecessary();
        await showIfNecessary();

        Assert.Equal(new[] { "Message m1" }, alert.Messages);
    }

    [Fact]
    public async Task StartupMessage_WithShowAlways_IsShownEachStart()
    {
        var (alert, showIfNecessary) = Start(Message("m2", showAlways: true));

        await showIfNecessary();
        // With ShowAlways set, each call shows the message again.
        await showIfNecessary();

        Assert.Equal(new[] { "Message m2", "Message m2" }, alert.Messages);
    }

    [Fact]
    public async Task StartupMessage_Inactive_IsNotShown()
    {
        var (alert, showIfNecessary) = Start(Message("m3", showAlways: true, isActive: false));

        // An inactive message is skipped even with ShowAlways set.
        await showIfNecessary();

        Assert.Empty(alert.Messages);
    }
}
