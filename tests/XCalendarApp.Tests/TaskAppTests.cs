/*
 * Writes task events into an event store database in the temp folder, in the way the task app
 * writes them, then has the TaskApp provider read them into a read-only calendar and checks the
 * outcome through the date-range query. The constructor registers a launcher that can open the
 * task app's URI and a locator that resolves database files in the test folder. It builds the
 * container, and only then creates the event store and its tables. Events reach the account only
 * through Sync, so each batch of Add calls is followed by a sync before anything is asserted.
 */
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Mediator;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Common;
using PrideTia.Apps.EventStore;
using PrideTia.Apps.EventStore.Database;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using XCalendarApp.TaskAppProvider;
using XTaskApp.Events;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The TaskApp provider (XCalendarApp.TaskAppProvider TaskAppAccount) reading the One Task app's event store
/// (OneTaskEvents.db, written here with PrideTia.Apps.EventStore's EventStoreDatabase as One Task writes it) through
/// TaskAppEventStoreReader.
/// </summary>
public class TaskAppTests : IDisposable
{
    /// <summary>
    /// Dispose closes the store before deleting the folder, so the database file is no longer held
    /// open when it is removed.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-taskapp").FullName;
    private readonly IServiceProvider _services;
    private readonly IMediator _mediator;
    private readonly EventStoreDatabase _store;
    /// <summary>
    /// The last event id used. Add pre-increments it, so ids start at 1 and stay unique and
    /// increasing within a test.
    /// </summary>
    private int _lastId;

    public TaskAppTests()
    {
        var services = TestPlatform.CalendarServices(_folder);
        // Its CanOpenUrl answers true for the task app's open URI only.
        services.AddSingleton<IAppLauncher, OneTaskInstalledLauncher>();
        // Makes the provider's event store path lookup resolve inside _folder, where the
        // constructor creates the database below.
        services.AddSingleton<IEventStoreLocator>(new TestEventStoreLocator(_folder));
        services.AddTaskAppProvider();
        _services = TestPlatform.StartCalendar(services);
        _mediator = _services.GetRequiredService<IMediator>();

        // Uses the file name that the provider reads, so both sides open one database. The account
        // and task item tables must exist before Add writes events.
        _store = new EventStoreDatabase(Path.Combine(_folder, TaskAppEventStoreConfiguration.DatabaseFileName));
        _store.CreateTables([TaskAppEventStoreConfiguration.EntityTaskAccount, TaskAppEventStoreConfiguration.EntityTaskItem]);
    }

    public void Dispose()
    {
        _store.Dispose();
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task StoredTasks_BecomeReadOnlyAppointments_AndADeletedTaskDisappears()
    {
        // Tomorrow, kept both as an AppDate for the query and as a DateOnly for the task due
        // dates.
        var day = AppDate.Today.AddDays(1);
        var due = new DateOnly(day.Year, day.Month, day.Day);
        // One account, "home", and four tasks: t1 is due at 14:00, t2 is due that day with no
        // time, t3 is due but completed, and t4 has no due date. Only t1 and t2 are expected to
        // appear as appointments.
        Add(TaskAppEventStoreConfiguration.EntityTaskAccount, "home", new UpsertAccountV1 { AccountName = "Home" });
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t1", new UpsertTaskItemV1 { AccountId = "home", Title = "Pay rent", EndDate = due, EndTime = new TimeOnly(14, 0) });
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t2", new UpsertTaskItemV1 { AccountId = "home", Title = "Water plants", EndDate = due });
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t3", new UpsertTaskItemV1 { AccountId = "home", Title = "Done already", EndDate = due, IsCompleted = true });
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t4", new UpsertTaskItemV1 { AccountId = "home", Title = "Some day" });

        // Created through the provider's factory rather than the container. The cast requires the
        // factory to return a TaskAppAccount.
        var account = (TaskAppAccount)await new TaskAppAccountFactory().Create(new AccountSecurityInfo(), new AccountOptionsBase());
        account.Init();
        var calendar = Assert.Single(account.Calendars);
        // Only the suffix, a space and the account name, is asserted; whatever comes before it
        // isn't checked.
        Assert.EndsWith(" Home", calendar.Name);
        Assert.False(calendar.IsAddAllowed);
        await Sync(account);

        var tasks = Appointments(account, day);
        Assert.Equal(new[] { "Pay rent", "Water plants" }, tasks.Select(t => t.Subject).OrderBy(s => s));
        var rent = tasks.Single(t => t.Subject == "Pay rent");
        // A timed task starts at its end time, 14:00, and spans 30 minutes, so it runs from 14:00
        // to 14:30.
        Assert.Equal(14, rent.AppStartDateTime.Hour);
        Assert.Equal(TimeSpan.FromMinutes(30), rent.AppEndDateTime - rent.AppStartDateTime);
        // A task with a date but no time becomes an all-day appointment.
        Assert.True(tasks.Single(t => t.Subject == "Water plants").IsAllDay);
        Assert.All(tasks, t => Assert.Equal(AppointmentSupportedType.None, t.Enabled));
        Assert.All(tasks, t => Assert.NotNull(t.ReadOnlyReason));

        // Deletes t1 and completes t2 by appending newer events for the same entity ids. Both must
        // be gone after the next sync, so the later events have to override the earlier ones.
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t1", new DeleteTaskItemV1 { AccountId = "home" });
        Add(TaskAppEventStoreConfiguration.EntityTaskItem, "t2", new UpsertTaskItemV1 { AccountId = "home", Title = "Water plants", EndDate = due, IsCompleted = true });
        await Sync(account);

        Assert.Empty(Appointments(account, day));
    }

    /// <summary>One event as One Task appends it to its event store.</summary>
    private void Add<TEvent>(string entity, string entityId, TEvent evt) where TEvent : class
    {
        // EventType is the event class's short name, for example UpsertTaskItemV1. The payload
        // goes through the event store's own serializer.
        _store.AddEvents(entity, [new EventRecord { Id = ++_lastId, EventType = typeof(TEvent).Name, EntityId = entityId, EventData = EventSerializer.Serialize(evt) }]);
    }

    private static async Task Sync(TaskAppAccount account)
    {
        // UserRefresh is the sync reason. The test fails unless the sync reports the success code
        // and an empty error list.
        var result = await account.Sync(CancellationToken.None, new SyncParam(SyncReason.UserRefresh));
        Assert.Equal(AccountSyncResultCode.Succes, result.AccountSyncResultCode);
        Assert.Empty(result.AllErrors);
    }

    /// <summary>The account's appointments that the calendar views show on that day.</summary>
    private List<IAppointment> Appointments(TaskAppAccount account, AppDate day) =>
        _mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(day, day.AddDays(1)))
            .Select(i => account.GetAppointmentByModelId(i.UniqueModelID)).Where(a => a != null).ToList();
}

/// <summary>Where the platform keeps One Task's event store: here the test's folder.</summary>
public class TestEventStoreLocator(string folder) : IEventStoreLocator
{
    /// <summary>
    /// Every database name resolves inside the test folder, so the provider opens the file that the
    /// test wrote.
    /// </summary>
    public string GetDatabaseFilePath(string databaseName) => Path.Combine(folder, databaseName);
}

/// <summary>A launcher of a device on which One Task is installed (its links can be opened).</summary>
public class OneTaskInstalledLauncher : IAppLauncher
{
    public Task OpenUrl(string url) => Task.CompletedTask;
    /// <summary>
    /// Only the exact string of the task app's open URI answers true; any other URL is reported as
    /// not openable.
    /// </summary>
    public Task<bool> CanOpenUrl(string url) => Task.FromResult(url == XUri.CreateOpenTaskAppUri().ToString());
    public Task OpenMailApp(string to, string subject, string body = "") => Task.CompletedTask;
    public Task OpenStoreReview() => Task.CompletedTask;
    public Task ShareLink(string title, string link) => Task.CompletedTask;
    public Task ShareIcs(string filename, byte[] data) => Task.CompletedTask;
    public Task OpenNotificationSettings() => Task.CompletedTask;
}
