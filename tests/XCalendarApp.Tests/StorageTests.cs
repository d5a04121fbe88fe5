/*
 * Runs the calendar storage against a real SQLite database file in a fresh temp folder. The
 * constructor registers the test provider's storage manager and account, then builds and starts
 * the container. Each test creates and initialises an account, adds appointments directly to its
 * single calendar, and reads the results back through mediator queries, so the registered query
 * handlers answer from the database. TestAccount throws NotSupportedException from every sync send
 * and receive override, so these tests cover local writes only. Each test instance gets its own
 * folder, which Dispose deletes together with the database file inside it.
 */
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.Settings;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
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
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The storage layer (XCalendarApp.ProviderBase AccountProviderBase, XCalendarApp.SQLite SQLite, XCalendarApp.QueryHandlers query handlers) on a real SQLite
/// file in a temp folder, joined by the app's own registrations.
/// </summary>
public class StorageTests : IDisposable
{
    /// <summary>
    /// xUnit constructs the class anew for each test, so every test gets its own folder and
    /// database file.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-storage").FullName;
    private readonly IServiceProvider _services;
    private readonly IMediator _mediator;

    public StorageTests()
    {
        // CalendarServices points the file helper, and with it the SQLite database path, at
        // _folder. The storage manager and account are registered before StartCalendar builds the
        // container, because a built provider doesn't see later changes to the collection.
        var services = TestPlatform.CalendarServices(_folder);
        // A provider registers its storage manager and account like this (e.g. XCalendarApp.WebCalProvider AddWebCalProvider).
        services.AddSqlStorageManager<TestCalendar, TestCalendarItem, TestAppointment, TestEvent, TestContacts, TestContact, string, TestAppointmentDbData>();
        // Transient, so each resolve in CreateAccount returns a new account with its dependencies
        // injected through the primary constructor.
        services.AddTransient<TestAccount>();
        // Builds the container, then migrates the schema and sets the expanded range end, so the
        // tables exist before any account is stored.
        _services = TestPlatform.StartCalendar(services);
        _mediator = _services.GetRequiredService<IMediator>();

    }

    /// <summary>
    /// Recursive delete, run after each test; it removes the SQLite file along with the folder.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task DailySeries_IsExpandedIntoOneRowPerOccurrence()
    {
        var account = await CreateAccount();
        // first is tomorrow. A daily interval of 1 ending after 5 occurrences covers first through
        // first+4, well inside the 14-day window queried below.
        var first = AppDate.Today.AddDays(1);
        var fields = new CachedAppointmentFields
        {
            Subject = "Stand-up",
            StartDateTime = new TZDateTime(first.Year, first.Month, first.Day, 9, 0, 0),
            EndDateTime = new TZDateTime(first.Year, first.Month, first.Day, 9, 15, 0),
            RecurrenceType = RecurrenceType.Series,
            RecurrenceInfo = new RecurrenceInfo(new RecurrencePatternDaily(1, new RecurrencePatternEnding(5))),
        };

        // Adds through the account so that the base class stores the series; the out value isn't
        // used.
        account.AddAppointment(account.Calendars.Single(), fields, out _);

        // The query returns one item per expanded occurrence, so a series stored once yields five
        // items here.
        var occurrences = ItemsOn(first, first.AddDays(14));
        Assert.Equal(5, occurrences.Count);
        Assert.All(occurrences, o => Assert.Equal("Stand-up", o.Subject));
        // The start dates are sorted because the query's order isn't asserted; the expected
        // sequence is first, first+1, …, first+4.
        Assert.Equal(Enumerable.Range(0, 5).Select(i => first.AddDays(i)), occurrences.Select(o => o.AppStartDateTime.ToAppDate()).OrderBy(d => d));
    }

    [Fact]
    public async Task Search_LeavesOutUnansweredInvites_WhileTheyAreHidden()
    {
        var account = await CreateAccount();
        // Changed on the running container's settings singleton after the account exists and
        // before the search, so the search sees the hidden-invites setting.
        _services.GetRequiredService<ApplicationSettings>().ShowUnansweredInvites = false;
        var day = AppDate.Today.AddDays(2);
        // The two appointments share day and hours and differ only in subject and RSVP status.
        // Both match "Review" by text, so only the RSVP filter can separate them.
        foreach (var (subject, rsvp) in new[] { ("Review accepted", RsvpType.Accept), ("Review unanswered", RsvpType.NotReplied) })
        {
            account.AddAppointment(account.Calendars.Single(), new CachedAppointmentFields
            {
                Subject = subject,
                StartDateTime = new TZDateTime(day.Year, day.Month, day.Day, 10, 0, 0),
                EndDateTime = new TZDateTime(day.Year, day.Month, day.Day, 11, 0, 0),
                RsvpStatus = rsvp,
            }, out _);
        }

        // A one-element result proves that the accepted invite is found and the unanswered one is
        // dropped.
        Assert.Equal(new[] { "Review accepted" }, Search("Review").Select(i => i.Subject));
    }

    /// <summary>
    /// The tests call Calendars.Single() on the returned account, which matches the one entry that
    /// TestAccount.GetProviderCalendarList returns.
    /// </summary>
    private async Task<TestAccount> CreateAccount()
    {
        // As XCalendarApp.ApplicationControl AccountFactory and XCalendarApp.Model Model.AddNewAccount do: create, then store with Init.
        var account = _services.GetRequiredService<TestAccount>();
        await account.Create(new AccountSecurityInfo(), new AccountOptionsBase());
        account.Init();
        return account;
    }

    /// <summary>
    /// Goes through the mediator, so the registered handler answers from the database rather than
    /// from the account object.
    /// </summary>
    private List<ICalendarItem> ItemsOn(AppDate from, AppDate to) =>
        _mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(from, to));

    /// <summary>
    /// Passes the search text with the fixed arguments true and 10; the expectations above hold for
    /// these values.
    /// </summary>
    private List<ICalendarItem> Search(string text) =>
        _mediator.Send<SearchCalendarItemsQuery, List<ICalendarItem>>(new SearchCalendarItemsQuery(text, true, 10));
}

// A provider with one local calendar: what the storage layer needs of a provider, no server.
public class TestEvent
{
    /// <summary>
    /// Only Id is read, through TestAccount.GetProviderItemID, which returns null when the event
    /// itself is null.
    /// </summary>
    public string Id { get; set; }
}

public class TestCalendarItem
{
    public string Name { get; set; }
}

/// <summary>
/// Empty subclass that supplies the database data type argument that AddSqlStorageManager and the
/// account base need.
/// </summary>
public class TestAppointmentDbData : AppointmentDbData<TestEvent>
{
}

/// <summary>
/// Reports no read-only reason and allows edit and delete on both the series and its occurrences.
/// MapToAppointmentFieldValues returns blank fields, since no provider event carries data here.
/// </summary>
public class TestAppointment : CachedAppointment<TestEvent>
{
    public override string ReadOnlyReason => null;
    public override AppointmentSupportedType Enabled => AppointmentSupportedType.Edit | AppointmentSupportedType.Delete;
    protected override AppointmentSupportedType OccurrenceEnabled => AppointmentSupportedType.Edit | AppointmentSupportedType.Delete;
    protected override CachedAppointmentFields MapToAppointmentFieldValues(TestEvent value) => new CachedAppointmentFields();
}

/// <summary>
/// Allows adding, never reports a provider-side change, and has no default reminder; edit, delete
/// and subject are its supported features.
/// </summary>
public class TestCalendar : CachedCalendar<TestCalendarItem, TestAppointment, TestEvent>
{
    public override bool IsAddAllowed => true;
    public override int? DefaultReminderMinutesBeforeStart => null;
    public override AppointmentSupportedType Supported => AppointmentSupportedType.Edit | AppointmentSupportedType.Delete | AppointmentSupportedType.Subject;
    public override bool HasChanged(TestCalendarItem lastProviderCalendarItem) => false;
}

/// <summary>
/// The provider item is a plain string that serves as both display name and id; there is no
/// birthday, mail, link or photo.
/// </summary>
public class TestContact : CachedContact<string>
{
    public override bool HasBirthDate => false;
    public override string DisplayName => ProviderItem;
    public override int BirthDateMonth => 0;
    public override int BirthDateDay => 0;
    public override int? BirthDateYear => null;
    public override string EmailAddress => null;
    public override string PersonalWebsiteUrl => null;
    public override string OpenInBrowserUrl => null;
    public override byte[] ThumbnailPhoto => null;
}

public class TestContacts : CachedContacts<TestContact, string>
{
}

/// <summary>
/// Connects the test types to the provider base. Account info and the calendar list come from fixed
/// values, and every provider sync method throws.
/// </summary>
public class TestAccount(IServiceProvider serviceProvider, IStorageManager<TestCalendar, TestCalendarItem, TestAppointment, TestEvent, TestContact, string> storageManager,
    IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
    : AccountProviderBase<TestCalendar, TestCalendarItem, TestAppointment, TestEvent, TestContacts, TestContact, string, TestAppointmentDbData, AccountOptionsBase>(
        serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
{
    public override AccountType AccountType => AccountType.CalDAV;

    protected override Task<ProviderAccountInfo> CheckProviderAccountInfo(AccountSecurityInfo accountSecurityInfo) =>
        Task.FromResult(new ProviderAccountInfo { ProviderAccountEMail = "test@localhost", ProviderAccountID = "test", DefaultAccountDescription = "Test" });

    /// <summary>
    /// Exactly one calendar, with id "home" and default category 1.
    /// </summary>
    protected override Task<ProviderCalendarList<TestCalendarItem>> GetProviderCalendarList() =>
        Task.FromResult(new ProviderCalendarList<TestCalendarItem>
        {
            new ProviderCalendarInfo<TestCalendarItem> { CalendarID = "home", Name = "Home", DefaultCategoryID = 1, ProviderItem = new TestCalendarItem { Name = "Home" } }
        });

    /// <summary>
    /// A test that reached provider sync would fail on this exception instead of passing without
    /// it.
    /// </summary>
    protected override Task<TestEvent> SyncSendAppointmentAddToProvider(TestAppointment appointment) => throw new NotSupportedException();
    protected override Task<TestEvent> SyncSendAppointmentUpdateToProvider(TestAppointment appointment) => throw new NotSupportedException();
    protected override Task SyncSendAppointmentDeleteFromProvider(TestAppointment appointment) => throw new NotSupportedException();
    protected override Task SyncSendAppointmentOccurrenceUpdateToProvider(TestAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields) => throw new NotSupportedException();
    protected override Task SyncSendAppointmentOccurrenceDeleteFromProvider(TestAppointment appointment, CachedAppointmentOccurrenceFields appointmentOccurrenceFields) => throw new NotSupportedException();
    protected override Task SyncReceiveCalendarFromProvider(TestCalendar cachedCalendar, SyncResult syncResult) => throw new NotSupportedException();
    protected override Task SyncReceiveContactsFromProvider(SyncResult syncResult) => throw new NotSupportedException();

    /// <summary>
    /// There are two overloads: TestEvent ids for appointments, and strings for contacts, where the
    /// string itself is the id.
    /// </summary>
    public override string GetProviderItemID(TestEvent item) => item?.Id;
    public override string GetProviderItemLastUpdated(TestEvent item) => null;
    public override string GetProviderItemID(string item) => item;
    public override string GetProviderItemLastUpdated(string item) => null;
}
