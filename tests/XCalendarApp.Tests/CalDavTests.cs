using System.Net;
using System.Net.Http;
using System.Text;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Mediator;
using CalDav.iCalendar;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.CalDavBaseProvider;
using XCalendarApp.CalDavProvider;
using XCalendarApp.CalDavProvider.CalDav;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ICal;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.Model.Settings;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using XCalendarApp.WebCalProvider;
using Xunit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace XCalendarApp.Tests;

/// <summary>
/// The CalDAV provider (XCalendarApp.CalDavBaseProvider, XCalendarApp.CalDavProvider) against the Radicale server of stubs/servers.sh, the WebCal
/// provider (XCalendarApp.WebCalProvider) against the stand-in WebCal server, on a real SQLite file, joined by the app's
/// own registrations; plus the iCalendar rules of XCalendarApp.ICal and CalDav.iCalendar the sync rests on.
/// </summary>
public class CalDavTests : IDisposable
{
    // stubs/servers.sh: Radicale on dav.test:5232 with user test/test; WebCal files on webcal.test,
    // put there by a test with PUT https://stubs.test/webcal/NAME.ics.
    private const string DavServer = "https://dav.test:5232/";
    /// <summary>
    /// Also the account's own address: the invitation test's ATTENDEE mailto and the collection
    /// path both use it.
    /// </summary>
    private const string DavUser = "test";
    private const string DavPassword = "test";

    /// <summary>
    /// One client shared by all tests and instances; it carries no credentials itself, since each
    /// request gets its own Basic header in Request.
    /// </summary>
    private static readonly HttpClient Http = new();

    /// <summary>
    /// Per-instance folder for the SQLite file, deleted recursively in Dispose.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-caldav").FullName;
    private readonly IServiceProvider _services;
    private readonly IMediator _mediator;
    // A calendar collection of this test only, so tests and runs do not see each other's events.
    private readonly string _calendarName = "Test " + Guid.NewGuid().ToString("N")[..8];
    /// <summary>
    /// The server root, the user and a 32-hex-digit Guid, ending in "/" so an event's address is
    /// this plus its file name.
    /// </summary>
    private readonly string _calendarUrl;
    /// <summary>
    /// Addresses Dispose sends DELETE to: the calendar from the constructor, and any contact a test
    /// adds.
    /// </summary>
    private readonly List<string> _cleanUp = new();

    public CalDavTests()
    {
        // The calendar services are built on the per-test folder, so the SQLite data never leaks
        // between tests.
        var services = TestPlatform.CalendarServices(_folder);
        // As XCalendarApp.ApplicationControl AddApplicationControl registers the providers.
        services.AddCalDavProviders();
        services.AddWebCalProvider();
        // The test's own account class takes its dependencies by constructor, so it is registered
        // with the container the provider registrations fill.
        services.AddTransient<ContactsCalDavAccount>();
        // Everything after this resolves from the started provider; the mediator is fetched once
        // and used by ItemsOn and the invite queries.
        _services = TestPlatform.StartCalendar(services);
        _mediator = _services.GetRequiredService<IMediator>();


        _calendarUrl = DavServer + DavUser + "/" + Guid.NewGuid().ToString("N") + "/";
        // Creates the collection with this test's display name and only VEVENT allowed; Dav
        // asserts success, so the test stops here if Radicale is not reachable.
        Dav(new HttpMethod("MKCALENDAR"), _calendarUrl, "application/xml",
            "<?xml version=\"1.0\"?><C:mkcalendar xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:set><D:prop>" +
            $"<D:displayname>{_calendarName}</D:displayname>" +
            "<C:supported-calendar-component-set><C:comp name=\"VEVENT\"/></C:supported-calendar-component-set></D:prop></D:set></C:mkcalendar>");
        // Added only once MKCALENDAR has succeeded.
        _cleanUp.Add(_calendarUrl);
    }

    public void Dispose()
    {
        // Responses are not checked, so an address already gone does not fail the cleanup.
        foreach (var url in _cleanUp)
        {
            Http.Send(Request(HttpMethod.Delete, url));
        }
        Directory.Delete(_folder, true);
    }

    [Fact]
    public async Task CalDavAccount_ListsAndSyncsCalendars_BothWays()
    {
        var tomorrow = AppDate.Today.AddDays(1);
        var serverUid = Guid.NewGuid().ToString();
        // Times are written in UTC as yyyyMMddTHHmmssZ from the date's parts, 10:00 to 11:00
        // tomorrow.
        Dav(HttpMethod.Put, _calendarUrl + serverUid + ".ics", "text/calendar", Ics(
            "BEGIN:VEVENT", "UID:" + serverUid, "DTSTAMP:20250101T000000Z",
            $"DTSTART:{tomorrow.Year:0000}{tomorrow.Month:00}{tomorrow.Day:00}T100000Z",
            $"DTEND:{tomorrow.Year:0000}{tomorrow.Month:00}{tomorrow.Day:00}T110000Z",
            "SUMMARY:Made on the server", "END:VEVENT"));

        // AutoDetect from the server root lists every calendar of the user, including those of
        // other tests, so the next line picks this test's one by its unique name.
        var account = await Connect<CalDavAccount>(new CalDavAccountFactory());

        // The calendar list comes from the server; the sync stores its events in SQLite.
        var calendar = Assert.Single(account.Calendars, c => c.Name == _calendarName);
        Assert.True(calendar.IsAddAllowed);
        // The first sync only has to bring the server's event into SQLite; the timed DTSTART must
        // not turn it into an all-day item.
        await Sync(account);
        var received = Assert.Single(ItemsOn(tomorrow, tomorrow.AddDays(2)), i => i.Subject == "Made on the server");
        Assert.False(received.IsAllDay);

        // A local appointment is sent to the server at the next sync.
        var fields = new CachedAppointmentFields
        {
            Subject = "Made in the app",
            StartDateTime = new TZDateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 14, 0, 0),
            EndDateTime = new TZDateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 15, 0, 0),
            RecurrenceType = RecurrenceType.None,
        };
        // The model ID handed back is what the later update and delete address.
        account.AddAppointment(calendar, fields, out var modelId);
        await Sync(account);

        // The collection's own address is fetched, and both events' summaries must appear in its
        // text.
        var onServer = Dav(HttpMethod.Get, _calendarUrl);
        Assert.Contains("SUMMARY:Made in the app", onServer);
        Assert.Contains("SUMMARY:Made on the server", onServer);
        // Exactly two items in the two-day window: the server's event was not duplicated when the
        // local one was sent.
        Assert.Equal(2, ItemsOn(tomorrow, tomorrow.AddDays(2)).Count);

        // A local change and then a local delete reach the server too.
        fields.Subject = "Changed in the app";
        // The same fields object is reused, so only the subject differs from what was sent before.
        account.UpdateAppointment(modelId, fields);
        await Sync(account);
        onServer = Dav(HttpMethod.Get, _calendarUrl);
        Assert.Contains("SUMMARY:Changed in the app", onServer);
        // The old summary is gone, so the change replaced the event on the server rather than
        // adding one.
        Assert.DoesNotContain("SUMMARY:Made in the app", onServer);

        account.DeleteAppointment(modelId);
        await Sync(account);
        Assert.DoesNotContain("SUMMARY:Changed in the app", Dav(HttpMethod.Get, _calendarUrl));
        // After the delete only the server's own event is left locally as well.
        Assert.Equal("Made on the server", Assert.Single(ItemsOn(tomorrow, tomorrow.AddDays(2))).Subject);
    }

    [Fact]
    public async Task CalDavSeries_EditedBeforeTheNextSync_IsExpandedPastItsOldEnd_AndAMovedOccurrenceShowsOnce()
    {
        var tomorrow = AppDate.Today.AddDays(1);
        // Builds a UTC value with minutes and seconds zero; hour 7 gives "...T070000Z".
        string Utc(AppDate day, int hour) => $"{day.Year:0000}{day.Month:00}{day.Day:00}T{hour:00}0000Z";
        // A daily series of three occurrences, 10:00 to 11:00 from tomorrow.
        Dav(HttpMethod.Put, _calendarUrl + "series.ics", "text/calendar", Ics(
            "BEGIN:VEVENT", "UID:course@test", "DTSTAMP:20250101T000000Z", "DTSTART:" + Utc(tomorrow, 10), "DTEND:" + Utc(tomorrow, 11),
            "RRULE:FREQ=DAILY;COUNT=3", "SUMMARY:Course", "END:VEVENT"));
        // A weekly series with one occurrence, past the expanded range (25 months ahead), moved to the 3rd day.
        var far = tomorrow.AddDays(7 * 118);
        // far is 7 × 118 = 826 days on, a whole number of weeks from tomorrow and thus a weekly
        // occurrence; its RECURRENCE-ID moves that occurrence to 12:00 on the third day.
        Dav(HttpMethod.Put, _calendarUrl + "yoga.ics", "text/calendar", Ics(
            "BEGIN:VEVENT", "UID:yoga@test", "DTSTAMP:20250101T000000Z", "DTSTART:" + Utc(tomorrow, 7), "DTEND:" + Utc(tomorrow, 8),
            "RRULE:FREQ=WEEKLY", "SUMMARY:Yoga", "END:VEVENT",
            "BEGIN:VEVENT", "UID:yoga@test", "DTSTAMP:20250101T000000Z", "RECURRENCE-ID:" + Utc(far, 7),
            "DTSTART:" + Utc(tomorrow.AddDays(2), 12), "DTEND:" + Utc(tomorrow.AddDays(2), 13), "SUMMARY:Yoga", "END:VEVENT"));
        var account = await Connect<CalDavAccount>(new CalDavAccountFactory());
        await Sync(account);

        // The series is made endless in the app. The server still has its 3 days, but when the expanded range
        // moves on, as XCalendarApp.Model Model does with the clock, it is expanded there too.
        var course = ItemsOn(tomorrow, tomorrow.AddDays(1)).Single(i => i.Subject == "Course");
        // Series with a daily pattern and null ending, i.e. the three-day series becomes endless
        // locally.
        account.UpdateAppointment(new UniqueModelID { ID = course.UniqueModelID.ID }, new CachedAppointmentFields
        {
            Subject = "Course",
            StartDateTime = new TZDateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 10, 0, 0),
            EndDateTime = new TZDateTime(tomorrow.Year, tomorrow.Month, tomorrow.Day, 11, 0, 0),
            RecurrenceType = RecurrenceType.Series,
            RecurrenceInfo = new RecurrenceInfo(new RecurrencePatternDaily(1, null)),
        });
        // The range as the manager holds it now; the next call expands one month past its UTC end.
        var range = _services.GetRequiredService<IExpandedDataManager>().GetCurrentRange();
        account.UpdateExpandedData(range.UtcExpandedEndDateTime, range.UtcExpandedEndDateTime.AddMonths(1));
        // The third day of the month 25 months ahead, which only the extra expansion covers.
        var later = AppDate.Today.AddMonths(25).GetFirstDayOfMonth().AddDays(3);
        Assert.Single(ItemsOn(later, later.AddDays(1)), i => i.Subject == "Course");

        // The occurrence the server moved, changed once more in the app, shows once.
        var yoga = ItemsOn(tomorrow.AddDays(2), tomorrow.AddDays(3)).Single(i => i.Subject == "Yoga");
        var third = tomorrow.AddDays(2);
        // Occurence updates just the moved occurrence; the Single check below shows it is not
        // shown both as the server's moved copy and as the changed one.
        account.UpdateAppointment(yoga.UniqueModelID, new CachedAppointmentFields
        {
            Subject = "Yoga outside",
            StartDateTime = new TZDateTime(third.Year, third.Month, third.Day, 14, 0, 0),
            EndDateTime = new TZDateTime(third.Year, third.Month, third.Day, 15, 0, 0),
            RecurrenceType = RecurrenceType.Occurence,
        });
        Assert.Single(ItemsOn(third, third.AddDays(1)), i => i.Subject == "Yoga outside");
    }

    [Fact]
    public async Task CalDavInvitation_IsUnanswered_AndTheAcceptanceReachesTheServer()
    {
        // Two days ahead keeps the invitation in the future.
        var day = AppDate.Today.AddDays(2);
        var uid = Guid.NewGuid().ToString();
        // The account's own address is its user name (CheckProviderAccountInfo), which the sync
        // stamps on every event as AccountEmail; that is how the user's ATTENDEE entry is found.
        Dav(HttpMethod.Put, _calendarUrl + uid + ".ics", "text/calendar", Ics(
            "BEGIN:VEVENT", "UID:" + uid, "DTSTAMP:20250101T000000Z",
            $"DTSTART:{day.Year:0000}{day.Month:00}{day.Day:00}T090000Z",
            $"DTEND:{day.Year:0000}{day.Month:00}{day.Day:00}T100000Z",
            "SUMMARY:Planning", "ORGANIZER;CN=Olga Organizer:mailto:olga@example.org",
            "ATTENDEE;CN=Olga Organizer;PARTSTAT=ACCEPTED:mailto:olga@example.org",
            "ATTENDEE;PARTSTAT=NEEDS-ACTION;RSVP=TRUE:mailto:" + DavUser, "END:VEVENT"));

        var account = await Connect<CalDavAccount>(new CalDavAccountFactory());
        await Sync(account);
        // The unanswered-invites query must find exactly this event, because the user's ATTENDEE
        // carries PARTSTAT=NEEDS-ACTION.
        var invite = Assert.Single(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
        Assert.Equal("Planning", invite.Subject);
        var invitation = account.GetAppointmentByModelId(invite.UniqueModelID);
        Assert.False(invitation.IsUserOrganizer);
        Assert.Equal(RsvpType.NotReplied, invitation.RsvpStatus);

        // As XCalendarApp.ApplicationControl SetAppointmentReplyStatusCommand does through Model.SetAppointmentStatus; the
        // next sync puts the answer on the server.
        account.SetAppointmentStatus(invitation.UniqueModelID, invitation, RsvpType.Accept);
        await Sync(account);

        // Once accepted, the invite no longer counts as unanswered.
        Assert.Empty(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
        // iCalendar folds long lines as CRLF plus a space; removing those pairs unfolds them, so
        // the ATTENDEE entry can be matched as one line.
        var onServer = Dav(HttpMethod.Get, _calendarUrl + uid + ".ics").Replace("\r\n ", "");
        // Exactly one ATTENDEE line names the user.
        var attendee = Assert.Single(onServer.Split("\r\n"), l => l.StartsWith("ATTENDEE") && l.EndsWith(":mailto:" + DavUser));
        Assert.Contains("PARTSTAT=ACCEPTED", attendee);
        // The organizer is written back unchanged.
        Assert.Contains("ORGANIZER;CN=Olga Organizer:mailto:olga@example.org", onServer);
    }

    [Fact]
    public async Task CalDavAccount_WrongPassword_IsRefusedAsInvalidUserNameOrPassword()
    {
        // The factory checks the credentials while creating, so a wrong password fails before any
        // account exists.
        var exception = await Assert.ThrowsAsync<AccountAuthorizationException>(() =>
            new CalDavAccountFactory().Create(
                new AccountSecurityInfo { UserName = DavUser, Password = "wrong", ServerUrl = DavServer },
                new CaldavAccountOptions { ServerUrlType = ServerUrlType.AutoDetect }));

        Assert.Equal(AccountAuthorizationErrorCode.InvalidUsernameOrPassword, exception.ErrorCode);
    }

    [Fact]
    public async Task CardDavContact_WithBirthday_BecomesABirthdayItem()
    {
        var tomorrow = AppDate.Today.AddDays(1);
        var uid = Guid.NewGuid().ToString();
        var name = "Ada " + uid[..8];
        // The contact goes into the user's address book at contacts/, named by its UID.
        var contactUrl = DavServer + DavUser + "/contacts/" + uid + ".vcf";
        // A vCard 3.0 birthday with year 1985 and tomorrow's month and day, so its yearly item
        // falls tomorrow.
        Dav(HttpMethod.Put, contactUrl, "text/vcard", string.Join("\r\n",
            "BEGIN:VCARD", "VERSION:3.0", "UID:" + uid, "FN:" + name, "N:" + name + ";;;;",
            $"BDAY:1985-{tomorrow.Month:00}-{tomorrow.Day:00}", "END:VCARD", ""));
        // Deleted in Dispose, as the address book is shared by all tests.
        _cleanUp.Add(contactUrl);

        // This account type reads birthdays from the CardDAV address given by the server URL.
        var account = await Connect<ContactsCalDavAccount>(new ContactsCalDavAccountFactory());
        await Sync(account);

        // The subject is matched by containment, since the birthday item's subject need only
        // include the name.
        var birthday = Assert.Single(ItemsOn(tomorrow, tomorrow.AddDays(1)), i => i.Subject != null && i.Subject.Contains(name));
        Assert.Equal(CalendarItemType.Birthday, birthday.CalendarItemType);
        Assert.True(birthday.IsAllDay);

        // A second account on the same address book keeps a contact of its own.
        await Sync(await Connect<ContactsCalDavAccount>(new ContactsCalDavAccountFactory()));
        // Two items: each account keeps its own birthday copy of the same contact.
        Assert.Equal(2, ItemsOn(tomorrow, tomorrow.AddDays(1)).Count(i => i.Subject != null && i.Subject.Contains(name)));
    }

    [Fact]
    public async Task WebCalSubscription_IsSynced_AndACancelledEventIsDropped()
    {
        var name = "feed-" + Guid.NewGuid().ToString("N")[..8];
        var tomorrow = AppDate.Today.AddDays(1);
        var day = $"{tomorrow.Year:0000}{tomorrow.Month:00}{tomorrow.Day:00}";
        // Two events tomorrow; only the second one's STATUS changes between the versions of the
        // feed.
        string Feed(string secondStatus) => Ics(
            "X-WR-CALNAME:Club matches",
            "BEGIN:VEVENT", "UID:home@club", "DTSTAMP:20250101T000000Z", $"DTSTART:{day}T180000Z", $"DTEND:{day}T200000Z", "SUMMARY:Home match", "END:VEVENT",
            "BEGIN:VEVENT", "UID:away@club", "DTSTAMP:20250101T000000Z", $"DTSTART:{day}T120000Z", $"DTEND:{day}T140000Z", "SUMMARY:Away match", "STATUS:" + secondStatus, "END:VEVENT");
        // The PUT goes to stubs.test and the file is then served from webcal.test under the same
        // name.
        Dav(HttpMethod.Put, $"https://stubs.test/webcal/{name}.ics", "text/calendar", Feed("CONFIRMED"));

        var account = (WebCalAccount)await new WebCalAccountFactory().Create(
            new AccountSecurityInfo { ServerUrl = $"webcals://webcal.test/{name}.ics" }, new AccountOptionsBase());
        // The calendar takes its name from X-WR-CALNAME.
        Assert.Equal("Club matches", Assert.Single(account.Calendars).Name);
        account.Init();
        await Sync(account);
        Assert.Equal(new[] { "Away match", "Home match" }, ItemsOn(tomorrow, tomorrow.AddDays(1)).Select(i => i.Subject).OrderBy(s => s));
        // A subscription is read-only: nothing can be added to it.
        Assert.False(account.Calendars.Single().IsAddAllowed);

        // The new PUT replaces the stored feed; the next sync must drop the now cancelled event.
        Dav(HttpMethod.Put, $"https://stubs.test/webcal/{name}.ics", "text/calendar", Feed("CANCELLED"));
        await Sync(account);
        Assert.Equal("Home match", Assert.Single(ItemsOn(tomorrow, tomorrow.AddDays(1))).Subject);
    }

    [Fact]
    public void WebCalAddresses_MapToHttpAndHttps()
    {
        // Only the scheme changes: webcal becomes http and webcals becomes https.
        Assert.Equal("http://host/a.ics", new WebCalApiContext(new AccountSecurityInfo { ServerUrl = "webcal://host/a.ics" }).ServerUrl);
        Assert.Equal("https://host/a.ics", new WebCalApiContext(new AccountSecurityInfo { ServerUrl = "webcals://host/a.ics" }).ServerUrl);
    }

    [Fact]
    public void ICalendarRules_RecurrenceWithException_AndAllDayValue()
    {
        // Both events are in one VCALENDAR, so parsing yields a single calendar.
        var calendar = new iCalendarParser().Parse(Ics(
            "BEGIN:VEVENT", "UID:weekly@test", "DTSTAMP:20250101T000000Z",
            "DTSTART;TZID=Europe/Amsterdam:20250106T090000", "DTEND;TZID=Europe/Amsterdam:20250106T100000",
            "RRULE:FREQ=WEEKLY;COUNT=4;BYDAY=MO", "EXDATE;TZID=Europe/Amsterdam:20250113T090000",
            "SUMMARY:Weekly", "END:VEVENT",
            "BEGIN:VEVENT", "UID:allday@test", "DTSTAMP:20250101T000000Z",
            "DTSTART;VALUE=DATE:20250110", "DTEND;VALUE=DATE:20250111", "SUMMARY:Holiday", "END:VEVENT")).Single();

        var weekly = calendar.Events.Single(e => e.UID == "weekly@test");
        // With null the value keeps its own TZID and the wall time 09:00.
        var start = weekly.Start.CalendarDateTimeToTZ(null);
        Assert.Equal(new DateTime(2025, 1, 6, 9, 0, 0), start.UnspecifiedDateTime);
        var pattern = new InternetCalendarRecurrenceHelper(weekly, start).GetRecurrencePattern(start);
        var weeklyPattern = Assert.IsType<RecurrencePatternWeekly>(pattern);
        // COUNT=4 becomes an ending by number of occurrences.
        Assert.Equal(4, weeklyPattern.Ending.ByNumber);
        // The EXDATE becomes one excluded date at the same wall time and zone as the start.
        var exception = Assert.Single(weeklyPattern.ExcludedDates);
        Assert.Equal(new DateTime(2025, 1, 13, 9, 0, 0), exception.UnspecifiedDateTime);
        Assert.Equal(start.TimeZoneId, exception.TimeZoneId);
        // The window runs from the first of January to the first of March in the series' zone,
        // given in UTC.
        var occurrences = weeklyPattern.ExpandRecurrenceStartDates(start, weekly.End.CalendarDateTimeToTZ(null),
            new TZDateTime(2025, 1, 1, 0, 0, 0, start.TimeZoneId).ToUtcDateTime(), new TZDateTime(2025, 3, 1, 0, 0, 0, start.TimeZoneId).ToUtcDateTime());
        // COUNT=4 gives the Mondays 6, 13, 20 and 27; the excluded 13th leaves 6, 20 and 27.
        Assert.Equal(new[] { 6, 20, 27 }, occurrences.Select(o => o.Start.UnspecifiedDateTime.Day));

        // An all-day value is a date without a zone, and it is written back as one.
        var allDay = calendar.Events.Single(e => e.UID == "allday@test");
        Assert.True(allDay.IsAllDay);
        // The zone passed in is ignored for an all-day value, which gets TZ_ALLDAY instead.
        var allDayStart = allDay.Start.CalendarDateTimeToTZ("Europe/Amsterdam");
        Assert.Equal(TZDateTime.TZ_ALLDAY, allDayStart.TimeZoneId);
        Assert.Equal(new DateTime(2025, 1, 10), allDayStart.UnspecifiedDateTime);
        // Written back, the value is a DATE with no time.
        var written = allDayStart.ToCalendarDateTime("Europe/Amsterdam");
        Assert.True(written.IsDate);
        Assert.Equal(new DateTime(2025, 1, 10), written.DateTime);

        // A timed value keeps its zone's TZID; in a zone that is UTC by another name it takes the UTC form.
        weekly.End = new TZDateTime(2025, 1, 6, 10, 0, 0, start.TimeZoneId).ToCalendarDateTime("Etc/UTC");
        // The end was set as 10:00 Amsterdam in January (UTC+1), written with Etc/UTC as the zone,
        // so it comes out as 09:00Z in the UTC form, not with a TZID.
        using var stream = new MemoryStream();
        new Serializer().Serialize(stream, calendar, Encoding.UTF8);
        var text = Encoding.UTF8.GetString(stream.ToArray());
        // The start is untouched and keeps its TZID and wall time.
        Assert.Contains("DTSTART;TZID=Europe/Amsterdam:20250106T090000\r\n", text);
        Assert.Contains("DTEND:20250106T090000Z\r\n", text);
    }

    /// <summary>
    /// Always connects to the server root with AutoDetect and the test user's credentials.
    /// </summary>
    private async Task<TAccount> Connect<TAccount>(AccountFactoryProviderBase<TAccount> factory) where TAccount : class, ICalendarAccount
    {
        // As PrideTia.Apps.ViewModels ConnectCaldavAccountDialogVM, XCalendarApp.ApplicationControl AccountFactory and XCalendarApp.Model Model.AddNewAccount do:
        // create through the factory (credentials checked, calendars listed), then store with Init.
        var account = (TAccount)await factory.Create(
            new AccountSecurityInfo { UserName = DavUser, Password = DavPassword, ServerUrl = DavServer },
            new CaldavAccountOptions { ServerUrlType = ServerUrlType.AutoDetect });
        // Init is what stores the account; the factory alone only checks and lists.
        account.Init();
        return account;
    }

    private static async Task Sync(ICalendarAccount account)
    {
        // Every sync is run as a user action.
        var result = await account.Sync(CancellationToken.None, new SyncParam(SyncReason.UserAction));
        // Any error fails the test, with each error's action, message and details in the message.
        Assert.True(result.AllErrors.Count == 0, string.Join("\n", result.AllErrors.Select(e => e.Action + ": " + e.ErrorMessage + " " + e.Details)));
        // Besides having no errors, the result code itself must be success.
        Assert.Equal(AccountSyncResultCode.Succes, result.AccountSyncResultCode);
    }

    /// <summary>
    /// Local items between the two dates, as the app's views query them.
    /// </summary>
    private List<ICalendarItem> ItemsOn(AppDate from, AppDate to) =>
        _mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(from, to));

    /// <summary>
    /// Wraps the lines in a VCALENDAR header and end, joined with CRLF; the trailing empty element
    /// gives a final CRLF.
    /// </summary>
    private static string Ics(params string[] lines) =>
        string.Join("\r\n", new[] { "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//XCalendarApp tests//EN" }.Concat(lines).Append("END:VCALENDAR").Append(""));

    /// <summary>
    /// Every request carries Basic credentials for the test user.
    /// </summary>
    private static HttpRequestMessage Request(HttpMethod method, string url, string contentType = null, string body = null)
    {
        var request = new HttpRequestMessage(method, url);
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(DavUser + ":" + DavPassword)));
        if (body != null)
        {
            // StringContent sets a text/plain type; the next line replaces it with the given media
            // type.
            request.Content = new StringContent(body, Encoding.UTF8);
            request.Content.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue(contentType);
        }
        return request;
    }

    private static string Dav(HttpMethod method, string url, string contentType = null, string body = null)
    {
        // The body is read before the check, so a failure message shows the server's answer.
        using var response = Http.Send(Request(method, url, contentType, body));
        var text = new StreamReader(response.Content.ReadAsStream()).ReadToEnd();
        Assert.True(response.IsSuccessStatusCode, $"{method} {url}: {(int)response.StatusCode} {text}");
        return text;
    }
}

/// <summary>
/// A CalDAV account that also reads birthdays from the server's address book, as the iCloud and
/// mailbox.org accounts do on their fixed hosts.
/// </summary>
public class ContactsCalDavAccount : CalDavAccount
{
    /// <summary>
    /// Passes all dependencies through unchanged; only the feature flag below differs from the base
    /// account.
    /// </summary>
    public ContactsCalDavAccount(IServiceProvider serviceProvider, IStorageManager<CachedCalDavBaseCalendar, Dav.Client.CalDav.CalendarProperties, CachedCalDavBaseAppointment, Event, CachedCalDavBaseContact, CardDav.vCard.VCard> storageManager,
        IExpandedDataManager expandedDataManager, IMediator mediator, IXTimeZoneHelper xTimeZoneHelper, Categories categories, ApplicationSettings applicationSettings)
        : base(serviceProvider, storageManager, expandedDataManager, mediator, xTimeZoneHelper, categories, applicationSettings)
    {
        // Turns on reading birthdays from the address book.
        mSupportedFeatures.BirthdaysFromContacts = true;
    }

    /// <summary>
    /// The CardDAV address is the same server URL the account was created with.
    /// </summary>
    protected override string GetCardDavServerUrl(AccountSecurityInfo accountSecurityInfo) => accountSecurityInfo.ServerUrl;
}

/// <summary>
/// The factory for the test's account type; it only fixes how the account is authorized.
/// </summary>
public class ContactsCalDavAccountFactory : CalDavBaseAccountFactory<ContactsCalDavAccount>
{
    /// <summary>
    /// Authorizes with user name, password and server address, as the CalDAV connect dialog asks
    /// for them.
    /// </summary>
    public override AccountAuthorizationMode AuthorizationMode => AccountAuthorizationMode.CaldavUsernamePasswordServer;
}
