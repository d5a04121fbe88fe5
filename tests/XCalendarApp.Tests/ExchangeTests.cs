/*
 * Runs the Exchange account provider end to end against an EWS test server. Each test creates
 * fresh mailboxes through the server's control endpoints, connects an ExchangeAccount through the
 * factory, changes data locally or on the server, and then syncs. It then checks both the local
 * calendar queries and the server's raw item XML. The constructor builds a calendar service
 * container over a new temporary folder, so each test has its own database, and Dispose deletes
 * that folder. The recurrence test uses no server: it converts patterns between the app's model
 * and the EWS types in both directions.
 */
using System.Net.Http.Headers;
using System.Text;
using System.Xml.Linq;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Mediator;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.ExchangeProvider;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.Model.Recurrences;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using Xunit;
using Ews = XCalendarApp.ExchangeProvider.EWS;

namespace XCalendarApp.Tests;

/// <summary>
/// The Exchange provider (XCalendarApp.ExchangeProvider ExchangeAccount over EwsClient) against the EWS stand-in
/// (stubs/Servers/Ews: https://exchange.test), each test with its own new mailboxes there and its
/// own calendar database.
/// </summary>
public class ExchangeTests : IDisposable
{
    /// <summary>
    /// Used both for raw SOAP calls and as the ServerUrl that autodiscovery is expected to resolve
    /// to.
    /// </summary>
    private const string EwsUrl = "https://exchange.test/EWS/Exchange.asmx";
    /// <summary>
    /// Base of the control endpoints that create users and folders and list a mailbox's items; they
    /// are not part of EWS itself.
    /// </summary>
    private const string Control = "https://stubs.test";
    /// <summary>
    /// Every mailbox made by NewMailbox gets this one password, so Connect and OtherClientCreates
    /// can log in without passing it around.
    /// </summary>
    private const string Password = "secret";
    /// <summary>
    /// EWS types namespace; ServerItems and Field need it because the server's item elements are
    /// qualified by it.
    /// </summary>
    private static readonly XNamespace T = "http://schemas.microsoft.com/exchange/services/2006/types";
    /// <summary>
    /// One static client shared by all tests, for control calls and raw SOAP requests.
    /// </summary>
    private static readonly HttpClient Http = new();

    /// <summary>
    /// xUnit makes a new instance per test, so every test gets its own temporary directory and
    /// database; Dispose removes it recursively.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-exchange").FullName;
    private readonly IServiceProvider _services;
    private readonly IMediator _mediator;

    public ExchangeTests()
    {
        // The provider must be registered before StartCalendar builds the container. The mediator
        // comes from that same container, so queries read the database the accounts write to.
        var services = TestPlatform.CalendarServices(_folder);
        services.AddExchangeProvider();
        _services = TestPlatform.StartCalendar(services);
        _mediator = _services.GetRequiredService<IMediator>();
    }

    public void Dispose() => Directory.Delete(_folder, true);

    [Fact]
    public async Task Connect_ByAutodiscover_FindsTheCalendarFolders_AndSyncsTheirItems()
    {
        var email = await NewMailbox("Dana Connect");
        // Adds a second calendar folder, so the autodiscover connect must list both Calendar and
        // Team; the returned id is only checked to be non-empty.
        var folderId = await Http.PostAsync($"{Control}/ews/folders?user={email}&name=Team", null).Result.Content.ReadAsStringAsync();
        var day = AppDate.Today.AddDays(3);
        // Created over SOAP before the account exists, so the first sync must pull an item the app
        // has never seen.
        await OtherClientCreates(email, "Dentist", day, 9);

        // A null URL makes Connect set AutoDiscover, so the server URL must be found from the
        // address alone.
        var account = await Connect(email, Password, null);

        Assert.Equal(email, account.ProviderAccountID);
        Assert.Equal(EwsUrl, account.AccountSecurityInfo.ServerUrl);
        // Sorted, so the assertion does not depend on the order in which the folders come back.
        Assert.Equal(new[] { "Calendar", "Team" }, account.Calendars.Select(c => c.Name).OrderBy(n => n));
        await Sync(account);
        var dentist = Assert.Single(Appointments(account, day), a => a.Subject == "Dentist");
        Assert.Equal("Calendar", dentist.Calendar.Name);
        // OtherClientCreates turned local 9:00 into UTC for the server, so hour 9 here shows that
        // the sync converted it back to local time.
        Assert.Equal(9, dentist.AppStartDateTime.Hour);
        Assert.False(string.IsNullOrEmpty(folderId));
    }

    [Fact]
    public async Task Connect_WithAWrongPassword_IsRefused()
    {
        var email = await NewMailbox("Dana Wrong");

        // An explicit URL skips discovery, so the refusal can only come from the credentials.
        var ex = await Assert.ThrowsAsync<AccountAuthorizationException>(() => Connect(email, "not-the-password", EwsUrl));

        Assert.Equal(AccountAuthorizationErrorCode.InvalidUsernameOrPassword, ex.ErrorCode);
    }

    [Fact]
    public async Task Appointment_IsCreatedUpdatedAndDeletedOnTheServer()
    {
        var email = await NewMailbox("Dana Owner");
        var account = await Connect(email, Password, EwsUrl);
        var day = AppDate.Today.AddDays(2);
        var fields = new CachedAppointmentFields
        {
            Subject = "Budget review",
            Location = "Room 4",
            Description = "Q3 numbers",
            StartDateTime = new TZDateTime(day.Year, day.Month, day.Day, 10, 0, 0),
            EndDateTime = new TZDateTime(day.Year, day.Month, day.Day, 11, 0, 0),
            ReminderMinutesBeforeStart = 15,
            RecurrenceType = RecurrenceType.None,
        };

        // AddAppointment only changes local state; the server sees the item only after the next
        // Sync, which the following assertions rely on.
        account.AddAppointment(account.Calendars.Single(c => c.Name == "Calendar"), fields, out var id);
        await Sync(account);

        var created = Assert.Single(await ServerItems(email));
        Assert.Equal("Budget review", Field(created, "Subject"));
        Assert.Equal("Room 4", Field(created, "Location"));
        Assert.Equal("Q3 numbers", Field(created, "Body"));
        // Server values are compared as element text, so the reminder is checked as the string
        // "15".
        Assert.Equal("15", Field(created, "ReminderMinutesBeforeStart"));

        var appointment = Assert.Single(Appointments(account, day));
        // The copy constructor starts from the stored appointment, so only Subject and Location
        // change and every other field must survive the update.
        account.UpdateAppointment(appointment.UniqueModelID, new CachedAppointmentFields(appointment) { Subject = "Budget review (moved)", Location = "Room 7" });
        await Sync(account);

        var updated = Assert.Single(await ServerItems(email));
        Assert.Equal("Budget review (moved)", Field(updated, "Subject"));
        Assert.Equal("Room 7", Field(updated, "Location"));
        // An unchanged UID shows the update edited the existing server item instead of replacing
        // it.
        Assert.Equal(Field(created, "UID"), Field(updated, "UID"));

        account.DeleteAppointment(Assert.Single(Appointments(account, day)).UniqueModelID);
        await Sync(account);

        // Checks both sides: the deletion reached the server, and the local view shows nothing for
        // that day.
        Assert.Empty(await ServerItems(email));
        Assert.Empty(Appointments(account, day));
    }

    [Fact]
    public async Task Invitation_IsReceived_AndItsAcceptanceReachesTheOrganizer()
    {
        var organizerEmail = await NewMailbox("Olga Organizer");
        var attendeeEmail = await NewMailbox("Arne Attendee");
        var organizer = await Connect(organizerEmail, Password, EwsUrl);
        var day = AppDate.Today.AddDays(4);
        // Single() holds because a new mailbox here has only its default calendar folder.
        organizer.AddAppointment(organizer.Calendars.Single(), new CachedAppointmentFields
        {
            Subject = "Kick-off",
            StartDateTime = new TZDateTime(day.Year, day.Month, day.Day, 14, 0, 0),
            EndDateTime = new TZDateTime(day.Year, day.Month, day.Day, 15, 0, 0),
            RecurrenceType = RecurrenceType.None,
            Invitees = [new MeetingPerson { DisplayName = "Arne Attendee", EmailAddress = attendeeEmail }],
        }, out _);
        // The organizer's sync puts the invitation into the attendee's mailbox on the server.
        await Sync(organizer);

        // The attendee is a second account in the same app.
        var attendee = await Connect(attendeeEmail, Password, EwsUrl);
        // The unanswered-invites query takes no account, so it spans the whole app. Exactly one
        // result means the organizer's own copy is not counted as an invite.
        await Sync(attendee);
        var invite = Assert.Single(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
        Assert.Equal("Kick-off", invite.Subject);
        var invitation = attendee.GetAppointmentByModelId(invite.UniqueModelID);
        Assert.True(invitation.IsMeeting);
        Assert.False(invitation.IsUserOrganizer);
        Assert.Equal(RsvpType.NotReplied, invitation.RsvpStatus);
        Assert.Equal(organizerEmail, invitation.Organizer.EmailAddress);

        // The acceptance stays local until the next attendee sync sends it.
        attendee.SetAppointmentStatus(invitation.UniqueModelID, invitation, RsvpType.Accept);
        await Sync(attendee);

        Assert.Empty(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
        Assert.Equal("Kick-off", Assert.Single(Appointments(attendee, day)).Subject);
        // MyResponseType on the attendee's server copy shows the reply was stored on the server.
        Assert.Equal("Accept", Field(Assert.Single(await ServerItems(attendeeEmail)), "MyResponseType"));
        // The organizer syncs again to pick up the attendee's response on the meeting's invitee
        // list.
        await Sync(organizer);
        var meeting = Assert.Single(Appointments(organizer, day));
        Assert.Equal(RsvpType.Accept, Assert.Single(meeting.Invitees, i => i.EmailAddress == attendeeEmail).Response);
    }

    [Fact]
    public async Task MeetingContacts_AreResolvedByTheServer()
    {
        var email = await NewMailbox("Dana Search");
        // A random suffix makes the surname unique on a shared server, so exactly one match is
        // expected.
        var surname = "Quartermaine" + Guid.NewGuid().ToString("N")[..8];
        var colleague = await NewMailbox("Zebulon " + surname);
        var account = await Connect(email, Password, EwsUrl);
        await Sync(account);

        var found = await account.SearchMeetingContacts(surname, 10);

        var person = Assert.Single(found);
        Assert.Equal(colleague, person.EmailAddress);
        Assert.Equal("Zebulon " + surname, person.DisplayName);
        // A name nobody has must give an empty list rather than an error.
        Assert.Empty(await account.SearchMeetingContacts("Nobody-" + Guid.NewGuid().ToString("N"), 10));
    }

    [Fact]
    public void RecurrenceHelper_MapsPatternsBothWays()
    {
        var start = new TZDateTime(2030, 3, 5, 9, 0, 0);

        // Every second week on Tuesday and Thursday, ending after 6 occurrences. In the EWS type,
        // Item holds the pattern and Item1 holds the range.
        var weekly = ExchangeRecurrenceHelper.GetExchangePattern(start,
            new RecurrencePatternWeekly(2, new RecurrencePatternEnding(6), [DayOfWeek.Tuesday, DayOfWeek.Thursday]));
        var weeklyPattern = Assert.IsType<Ews.WeeklyRecurrencePatternType>(weekly.Item);
        Assert.Equal(2, weeklyPattern.Interval);
        // EWS gives weekly days as one space-separated string.
        Assert.Equal("Tuesday Thursday", weeklyPattern.DaysOfWeek);
        Assert.Equal(6, Assert.IsType<Ews.NumberedRecurrenceRangeType>(weekly.Item1).NumberOfOccurrences);
        // The round trip back to the model must keep the interval and the occurrence count.
        var weeklyBack = Assert.IsType<RecurrencePatternWeekly>(ExchangeRecurrenceHelper.GetRecurrencePattern(start, weekly));
        Assert.Equal(2, weeklyBack.Interval);
        Assert.Equal(6, weeklyBack.Ending.ByNumber);

        // First Tuesday of every month with a null ending, which maps to a no-end range.
        var monthly = ExchangeRecurrenceHelper.GetExchangePattern(start,
            new RecurrencePatternRelativeMonthly(1, null, RecurrenceDayOfWeekType.Tuesday, 1));
        var monthlyPattern = Assert.IsType<Ews.RelativeMonthlyRecurrencePatternType>(monthly.Item);
        Assert.Equal(Ews.DayOfWeekType.Tuesday, monthlyPattern.DaysOfWeek);
        Assert.Equal(Ews.DayOfWeekIndexType.First, monthlyPattern.DayOfWeekIndex);
        Assert.IsType<Ews.NoEndRecurrenceRangeType>(monthly.Item1);

        // Built directly as EWS types, so only the server-to-model direction is tested for yearly
        // patterns.
        var yearly = new Ews.RecurrenceType
        {
            Item = new Ews.AbsoluteYearlyRecurrencePatternType { DayOfMonth = 5, Month = Ews.MonthNamesType.March },
            Item1 = new Ews.EndDateRecurrenceRangeType { StartDate = "2030-03-05", EndDate = "2034-03-05" }
        };
        var yearlyBack = Assert.IsType<RecurrencePatternAbsoluteYearly>(ExchangeRecurrenceHelper.GetRecurrencePattern(start, yearly));
        Assert.Equal(5, yearlyBack.DayOfMonth);
        Assert.Equal(3, yearlyBack.MonthOfYear);
        // The end date string of the range becomes the model's ByDate.
        Assert.Equal(2034, yearlyBack.Ending.ByDate.Value.Year);
        var relativeYearly = new Ews.RecurrenceType
        {
            Item = new Ews.RelativeYearlyRecurrencePatternType { DaysOfWeek = "Weekday", DayOfWeekIndex = Ews.DayOfWeekIndexType.Last, Month = Ews.MonthNamesType.November },
            Item1 = new Ews.NoEndRecurrenceRangeType { StartDate = "2030-11-29" }
        };
        var relativeYearlyBack = Assert.IsType<RecurrencePatternRelativeYearly>(ExchangeRecurrenceHelper.GetRecurrencePattern(start, relativeYearly));
        Assert.Equal(RecurrenceDayOfWeekType.Weekday, relativeYearlyBack.RecurrenceDayOfWeekType);
        // The EWS Last index maps to -1 in the model, just as index 1 mapped to First above.
        Assert.Equal(-1, relativeYearlyBack.DayOfWeekIndex);
        Assert.Equal(11, relativeYearlyBack.MonthOfYear);
    }

    /// <summary>A new mailbox on the stand-in (its test-only control), named after the person.</summary>
    private static async Task<string> NewMailbox(string name)
    {
        // The lower-cased first word plus a GUID keeps every address unique, so tests never share
        // a mailbox.
        var email = $"{name.Split(' ')[0].ToLowerInvariant()}-{Guid.NewGuid():N}@exchange.test";
        // The display name is escaped because it contains spaces.
        var response = await Http.PostAsync($"{Control}/ews/users?email={email}&password={Password}&name={Uri.EscapeDataString(name)}", null);
        response.EnsureSuccessStatusCode();
        return email;
    }

    /// <summary>As PrideTia.Apps.ViewModels ConnectExchangeAccountDialogVM does through XCalendarApp.ApplicationControl AccountFactory: create, then store.</summary>
    private async Task<ExchangeAccount> Connect(string email, string password, string url)
    {
        // AutoDiscover is derived from the URL being null, so callers choose discovery just by
        // passing null.
        var security = new AccountSecurityInfo { EMailAdress = email, Password = password, ServerUrl = url, AutoDiscover = url == null };
        // The factory returns a base type; the cast is needed for the ExchangeAccount members the
        // tests call.
        var account = (ExchangeAccount)await new ExchangeAccountFactory().Create(security, new AccountOptionsBase());
        account.Init();
        return account;
    }

    private static async Task Sync(ExchangeAccount account)
    {
        // Runs one user-triggered sync to completion.
        var result = await account.Sync(CancellationToken.None, new SyncParam(SyncReason.UserRefresh));
        // A partial failure also fails the test: the result code must be Succes and the error list
        // must be empty.
        Assert.Equal(AccountSyncResultCode.Succes, result.AccountSyncResultCode);
        Assert.Empty(result.AllErrors);
    }

    /// <summary>The account's appointments that the calendar views show on that day.</summary>
    private List<IAppointment> Appointments(ExchangeAccount account, AppDate day) =>
        _mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(day, day.AddDays(1)))
            .Select(i => account.GetAppointmentByModelId(i.UniqueModelID)).Where(a => a != null && a.AccountID == account.AccountID).ToList();

    /// <summary>Another client of the mailbox (e.g. Outlook) adds an hour-long appointment.</summary>
    private static async Task OtherClientCreates(string email, string subject, AppDate day, int hour)
    {
        // The SOAP Start and End are written with a Z suffix, so the local hour is converted to
        // UTC first.
        var start = new DateTime(day.Year, day.Month, day.Day, hour, 0, 0, DateTimeKind.Local).ToUniversalTime();
        // SendToNone creates the item without sending any invitations.
        var envelope = "<s:Envelope xmlns:s=\"http://schemas.xmlsoap.org/soap/envelope/\" xmlns:m=\"http://schemas.microsoft.com/exchange/services/2006/messages\" xmlns:t=\"http://schemas.microsoft.com/exchange/services/2006/types\">"
            + "<s:Body><m:CreateItem SendMeetingInvitations=\"SendToNone\"><m:Items><t:CalendarItem>"
            + $"<t:Subject>{subject}</t:Subject><t:Start>{start:yyyy-MM-dd'T'HH:mm:ss'Z'}</t:Start><t:End>{start.AddHours(1):yyyy-MM-dd'T'HH:mm:ss'Z'}</t:End>"
            + "</t:CalendarItem></m:Items></m:CreateItem></s:Body></s:Envelope>";
        using var request = new HttpRequestMessage(System.Net.Http.HttpMethod.Post, EwsUrl) { Content = new StringContent(envelope, Encoding.UTF8, "text/xml") };
        // Basic authentication: the Base64 of the address and password joined by a colon.
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(Encoding.UTF8.GetBytes(email + ":" + Password)));
        var response = await Http.SendAsync(request);
        response.EnsureSuccessStatusCode();
        // Only checks that the response body contains NoError somewhere.
        Assert.Contains("NoError", await response.Content.ReadAsStringAsync());
    }

    /// <summary>The calendar items the mailbox holds on the server (all folders).</summary>
    private static async Task<List<XElement>> ServerItems(string email) =>
        XDocument.Parse(await Http.GetStringAsync($"{Control}/ews/items?user={email}")).Descendants(T + "CalendarItem").ToList();

    /// <summary>
    /// Returns null when the element is absent, so assertions compare against null instead of
    /// throwing.
    /// </summary>
    private static string Field(XElement item, string name) => item.Element(T + name)?.Value;
}
