/*
 * Runs Google, Microsoft Graph and Outlook REST accounts end to end against HTTP servers answering
 * at the providers' host names. Each test first signs a new user in through the OAuth browser flow
 * and seeds server data with plain REST calls. It then connects an account through its factory,
 * syncs, and checks both the app's mediator queries and what the server now holds. The order is
 * fixed: sign in, seed, connect, sync, assert. The one static HttpClient is shared by all tests,
 * while the constructor builds a fresh service container over a per-test temp folder that Dispose
 * deletes.
 */
using System.Net;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Mediator;
using BraneLin.Apps.Common.OAuth;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.Model.Domain.Sync;
using PrideTia.Apps.Model.Exceptions;
using PrideTia.Apps.Model.Settings;
using XCalendarApp.Common;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Settings;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Timezones.DateTimes;
using XCalendarApp.GoogleProvider;
using XCalendarApp.MicrosoftGraphProvider;
using XCalendarApp.MicrosoftProvider;
using XCalendarApp.Model;
using XCalendarApp.Model.Data;
using XCalendarApp.Model.ExpandedData;
using XCalendarApp.ProviderBase;
using XCalendarApp.Queries.CalendarItems;
using XCalendarApp.Queries.Invites;
using XCalendarApp.Queries.Views;
using XCalendarApp.QueryHandlers;
using XCalendarApp.SQLite;
using Xunit;
using GoogleTypes = XCalendarApp.GoogleProvider.ProviderTypes;

namespace XCalendarApp.Tests;

/// <summary>
/// The Google (XCalendarApp.GoogleProvider) and Microsoft Graph (XCalendarApp.MicrosoftGraphProvider) accounts against the stand-in servers
/// (stubs/Servers, reached through /etc/hosts as accounts.google.com, www.googleapis.com,
/// people.googleapis.com, login.microsoftonline.com and graph.microsoft.com), each test with its
/// own new user there and its own calendar database.
/// </summary>
public class CloudProviderTests : IDisposable
{
    private const string GoogleCalendarApi = "https://www.googleapis.com/calendar/v3";
    private const string GraphApi = "https://graph.microsoft.com/v1.0";
    /// <summary>
    /// Redirects are not followed, so SignIn receives the sign-in page's 302 itself and can read
    /// the code from its Location header instead of the client requesting the redirect target.
    /// </summary>
    private static readonly HttpClient Http = new(new HttpClientHandler { AllowAutoRedirect = false });

    /// <summary>
    /// xUnit makes a new class instance for each test, so each test gets its own folder and with it
    /// its own calendar database and stored accounts.
    /// </summary>
    private readonly string _folder = Directory.CreateTempSubdirectory("xcalendar-cloud").FullName;
    private readonly IServiceProvider _services;
    private readonly IMediator _mediator;

    public CloudProviderTests()
    {
        // Every provider and the push registration are added before StartCalendar builds and
        // returns the service provider, since registrations on the collection after that would not
        // reach it.
        var services = TestPlatform.CalendarServices(_folder);
        services.AddGoogleProvider();
        services.AddMicrosoftGraphProvider();
        services.AddMicrosoftProvider();
        services.AddSingleton<XCalendarApp.Common.CalendarPushNotifications.IXPushNotifications, TestPushNotifications>();
        _services = TestPlatform.StartCalendar(services);
        _mediator = _services.GetRequiredService<IMediator>();
    }

    /// <summary>
    /// Deletes recursively so the database files go with the folder; xUnit calls this after each
    /// test whether it passed or failed.
    /// </summary>
    public void Dispose() => Directory.Delete(_folder, true);

    // Google -------------------------------------------------------------------------------

    [Fact]
    public async Task Google_SignIn_SyncsCalendarsEventsAndBirthdays()
    {
        var email = NewEmail("ann", "gmail.test");
        // SignIn also checks that the page redirects to this URI with a code, then trades the code
        // for the token.
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        // The contacts scope is needed for the birthday seeded below through the People API;
        // Google_TokenWithoutContactsScope_IsRefused covers the token that lacks it.
        Assert.Contains(OAuth2GoogleSettings.ContactsScope, token.scope.Split(' '));
        Assert.False(string.IsNullOrEmpty(token.refresh_token));

        // GoogleTime sends local 9:00 on that day as a UTC instant, which is why the synced
        // appointment reads back with Hour 9. For example, at UTC+2 it is sent as 07:00Z.
        var day = AppDate.Today.AddDays(3);
        await Send(HttpMethod.Post, $"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events", token.access_token, new JsonObject
        {
            ["summary"] = "Dentist",
            ["location"] = "Main street 1",
            ["start"] = GoogleTime(day, 9),
            ["end"] = GoogleTime(day, 10)
        });
        var birthday = AppDate.Today.AddDays(5);
        await Send(HttpMethod.Post, "https://people.googleapis.com/v1/people:createContact", token.access_token, new JsonObject
        {
            ["names"] = new JsonArray(new JsonObject { ["givenName"] = "Bea", ["familyName"] = "Birthday" }),
            ["birthdays"] = new JsonArray(new JsonObject { ["date"] = new JsonObject { ["year"] = 1990, ["month"] = birthday.Month, ["day"] = birthday.Day } })
        });

        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);
        Assert.Equal(email, account.ProviderAccountEMail);
        // A new user's account shows exactly one calendar, named after the email.
        Assert.Equal(email, Assert.Single(account.Calendars).Name);
        await Sync(account);

        var dentist = Assert.Single(Appointments(account, day), a => a.Subject == "Dentist");
        Assert.Equal("Main street 1", dentist.Location);
        Assert.Equal(9, dentist.AppStartDateTime.Hour);
        // Birthdays are looked for among all of the day's items, because Appointments keeps only
        // items of type Appointment.
        Assert.Contains(Items(birthday), b => b.CalendarItemType == CalendarItemType.Birthday && b.Subject.Contains("Bea Birthday"));
    }

    [Fact]
    public async Task Google_AppointmentSavedAndDeleted_ReachesTheServer()
    {
        var email = NewEmail("carl", "gmail.test");
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);
        await Sync(account);
        var day = AppDate.Today.AddDays(2);

        // AddAppointment only changes the local data; the following Sync is what sends it to the
        // server.
        account.AddAppointment(Assert.Single(account.Calendars), NewAppointment("Budget review", day, 10), out _);
        await Sync(account);

        var created = Assert.Single(await GoogleEvents(email, token.access_token));
        Assert.Equal("Budget review", (string)created["summary"]);
        Assert.Equal("Room 4", (string)created["location"]);
        // AdjustToUniversal turns whatever offset the server writes into UTC, so the value
        // compares equal to Utc(day, 10).
        Assert.Equal(Utc(day, 10), DateTime.Parse((string)created["start"]["dateTime"], null, System.Globalization.DateTimeStyles.AdjustToUniversal));

        account.DeleteAppointment(Assert.Single(Appointments(account, day)).UniqueModelID);
        await Sync(account);

        // GoogleEvents no longer lists it, yet a direct GET still returns it with status
        // "cancelled", so the event was created and then deleted rather than never sent.
        Assert.Empty(await GoogleEvents(email, token.access_token));
        Assert.Equal("cancelled", (string)(await Get($"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events/{created["id"]}", token.access_token))["status"]);
        Assert.Empty(Appointments(account, day));
    }

    [Fact]
    public async Task Google_Invitation_IsAnswered()
    {
        var email = NewEmail("dora", "gmail.test");
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        var day = AppDate.Today.AddDays(4);
        // Another organizer's meeting lands in the calendar (import keeps the organizer).
        var invitation = await Send(HttpMethod.Post, $"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events/import", token.access_token, new JsonObject
        {
            ["summary"] = "Kick-off",
            ["iCalUID"] = Guid.NewGuid().ToString("N") + "@organizer.test",
            ["organizer"] = new JsonObject { ["email"] = "olga@organizer.test", ["displayName"] = "Olga" },
            ["attendees"] = new JsonArray(
                new JsonObject { ["email"] = "olga@organizer.test", ["organizer"] = true, ["responseStatus"] = "accepted" },
                new JsonObject { ["email"] = email, ["responseStatus"] = "needsAction" }),
            ["start"] = GoogleTime(day, 14),
            ["end"] = GoogleTime(day, 15)
        });
        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);
        await Sync(account);

        // Fails unless exactly one unanswered invitation is listed.
        var meeting = UnansweredInvitation(account);
        Assert.Equal("Kick-off", meeting.Subject);
        Assert.True(meeting.IsMeeting);
        Assert.False(meeting.IsUserOrganizer);
        Assert.Equal(RsvpType.NotReplied, meeting.RsvpStatus);

        // Records the reply locally; the Sync after it carries the reply to the server.
        account.SetAppointmentStatus(meeting.UniqueModelID, meeting, RsvpType.Accept);
        await Sync(account);

        var onServer = await Get($"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events/{invitation["id"]}", token.access_token);
        Assert.Equal("accepted", (string)onServer["attendees"].AsArray().Single(a => (string)a["email"] == email)["responseStatus"]);
        Assert.Equal(RsvpType.Accept, Assert.Single(Appointments(account, day)).RsvpStatus);
        // Once accepted, the invitation drops out of the unanswered list.
        Assert.Empty(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
    }

    [Fact]
    public async Task Google_ExpiredToken_IsRefreshed()
    {
        var email = NewEmail("emil", "gmail.test");
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);
        await Sync(account);

        // Every token issued so far stops working, so the next sync's first call fails and the
        // account has to use its refresh token.
        await ExpireAccessTokens();
        var day = AppDate.Today.AddDays(1);
        account.AddAppointment(Assert.Single(account.Calendars), NewAppointment("After expiry", day, 8), out _);
        await Sync(account);

        // The account stores the new access token and keeps the same refresh token; the event is
        // then read back with the new access token.
        var refreshed = account.AccountSecurityInfo.OAuth2AccessToken;
        Assert.NotEqual(token.access_token, refreshed.access_token);
        Assert.Equal(token.refresh_token, refreshed.refresh_token);
        Assert.Equal("After expiry", (string)Assert.Single(await GoogleEvents(email, refreshed.access_token))["summary"]);
    }

    [Fact]
    public async Task Google_PushSync_SubscribesEachCalendarAtThePushServer()
    {
        // Sync "on change" (interval 0 in the sync options) subscribes each calendar for push messages.
        _services.GetRequiredService<ApplicationSettings>().BackgroundSyncIntervalInMinutes = 0;
        var email = NewEmail("pia", "gmail.test");
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);

        // With the interval at 0, this sync should leave one subscription per calendar at the push
        // server.
        await Sync(account);

        var calendarId = Assert.Single(account.Calendars).ProviderCalendarID;
        // A null access token makes Request send no Authorization header.
        var subscriptions = (await Get("https://stubs.test/push/subscriptions", null)).AsArray();
        Assert.Contains(subscriptions, s => (string)s["Registration"]["AccountID"] == account.ProviderAccountID
                                            && (string)s["Registration"]["CalendarID"] == calendarId);
    }

    [Fact]
    public async Task Google_GoneSyncToken_ForcesAFullResync()
    {
        var email = NewEmail("finn", "gmail.test");
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect");
        var account = await Connect<GoogleAccount>(new GoogleAccountFactory(), token);
        await Sync(account);
        var day = AppDate.Today.AddDays(6);
        await Send(HttpMethod.Post, $"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events", token.access_token, new JsonObject
        {
            ["summary"] = "Made while the token aged",
            ["start"] = GoogleTime(day, 11),
            ["end"] = GoogleTime(day, 12)
        });

        // The stored sync token is one the server no longer knows (answered with 410 Gone).
        var storage = _services.GetRequiredService<IStorageManager<CachedGoogleCalendar, GoogleTypes.Calendar, CachedGoogleAppointment, GoogleTypes.Event, CachedGoogleContact, GoogleTypes.Person>>();
        // Points the storage at this account's data before its calendars are read.
        storage.Init(account.AccountID);
        using (var unitOfWork = new UnitOfWork(false))
        using (var transaction = unitOfWork.StartTransaction())
        {
            var calendar = Assert.Single(storage.GetCalendars(unitOfWork));
            Assert.False(string.IsNullOrEmpty(calendar.SyncState));
            // Only this sync state is replaced and committed, so the next Sync starts from a
            // rejected token. The event posted after the first sync appearing proves that
            // everything was fetched again.
            calendar.SyncState = "expired.1";
            storage.UpdateCalendar(transaction, calendar);
            transaction.Commit();
        }
        await Sync(account);

        Assert.Single(Appointments(account, day), a => a.Subject == "Made while the token aged");
        using (var unitOfWork = new UnitOfWork(true))
        {
            // A new non-empty sync state replaces the rejected one.
            var syncState = Assert.Single(storage.GetCalendars(unitOfWork)).SyncState;
            Assert.NotEqual("expired.1", syncState);
            Assert.False(string.IsNullOrEmpty(syncState));
        }
    }

    [Fact]
    public async Task Google_TokenWithoutContactsScope_IsRefused()
    {
        var email = NewEmail("gina", "gmail.test");
        // On the consent page the user leaves contacts unticked (granular consent).
        var token = await SignIn(new GoogleAccountFactory().OAuth2Signin, email, "example.calendarapp:/oauth2redirect",
            url => url.Replace("+" + WebUtility.UrlEncode(OAuth2GoogleSettings.ContactsScope), ""));
        Assert.DoesNotContain(OAuth2GoogleSettings.ContactsScope, token.scope.Split(' '));

        // The factory itself refuses the token, so no account is created and Connect is not used.
        var ex = await Assert.ThrowsAsync<AccountAuthorizationException>(() =>
            new GoogleAccountFactory().Create(new AccountSecurityInfo { OAuth2AccessToken = token }, new AccountOptionsBase()));

        Assert.Equal(AccountAuthorizationErrorCode.ScopeMissing, ex.ErrorCode);
    }

    // Microsoft Graph ------------------------------------------------------------------------

    [Fact]
    public async Task Graph_SignIn_SyncsCalendarsEventsAndBirthdays()
    {
        var email = NewEmail("hugo", "outlook.test");
        // The Graph factory redirects to its own app URI, not the Google one.
        var token = await SignIn(new MicrosoftGraphAccountFactory().OAuth2Signin, email, "biz.branelin.dallalin://oauth2redirect");
        Assert.False(string.IsNullOrEmpty(token.refresh_token));
        // The first entry of /me/calendars is where events are seeded; GraphEvents reads from that
        // same calendar.
        var calendarId = (string)(await Get($"{GraphApi}/me/calendars", token.access_token))["value"][0]["id"];

        var day = AppDate.Today.AddDays(3);
        var dentistOnServer = await Send(HttpMethod.Post, $"{GraphApi}/me/calendars/{calendarId}/events", token.access_token, new JsonObject
        {
            ["subject"] = "Dentist",
            ["location"] = new JsonObject { ["displayName"] = "Main street 1" },
            ["start"] = GraphTime(day, 9),
            ["end"] = GraphTime(day, 10)
        });
        var birthday = AppDate.Today.AddDays(5);
        await Send(HttpMethod.Post, $"{GraphApi}/me/contacts", token.access_token, new JsonObject
        {
            ["displayName"] = "Bea Birthday",
            ["birthday"] = $"1990-{birthday.Month:D2}-{birthday.Day:D2}T11:59:00Z"
        });

        var account = await Connect<MicrosoftGraphAccount>(new MicrosoftGraphAccountFactory(), token);
        Assert.Equal(email, account.ProviderAccountEMail);
        Assert.Single(account.Calendars);
        await Sync(account);

        var dentist = Assert.Single(Appointments(account, day), a => a.Subject == "Dentist");
        Assert.Equal("Main street 1", dentist.Location);
        Assert.Equal(9, dentist.AppStartDateTime.Hour);
        Assert.Contains(Items(birthday), b => b.CalendarItemType == CalendarItemType.Birthday && b.Subject.Contains("Bea Birthday"));

        // Another client deletes the event; the next delta round reports it as removed.
        (await Http.SendAsync(Request(HttpMethod.Delete, $"{GraphApi}/me/events/{dentistOnServer["id"]}", token.access_token))).EnsureSuccessStatusCode();
        await Sync(account);
        Assert.Empty(Appointments(account, day));
    }

    [Fact]
    public async Task Graph_AppointmentSavedAndDeleted_ReachesTheServer()
    {
        var email = NewEmail("ines", "outlook.test");
        var token = await SignIn(new MicrosoftGraphAccountFactory().OAuth2Signin, email, "biz.branelin.dallalin://oauth2redirect");
        var account = await Connect<MicrosoftGraphAccount>(new MicrosoftGraphAccountFactory(), token);
        await Sync(account);
        var day = AppDate.Today.AddDays(2);

        account.AddAppointment(Assert.Single(account.Calendars), NewAppointment("Budget review", day, 10), out _);
        await Sync(account);

        // GraphEvents looks from yesterday to 30 days ahead, which covers the appointment two days
        // out.
        var created = Assert.Single(await GraphEvents(token.access_token));
        Assert.Equal("Budget review", (string)created["subject"]);
        Assert.Equal("Room 4", (string)created["location"]["displayName"]);

        account.DeleteAppointment(Assert.Single(Appointments(account, day)).UniqueModelID);
        await Sync(account);

        Assert.Empty(await GraphEvents(token.access_token));
        // Unlike Google, Graph keeps no cancelled copy, so reading the deleted event answers 404.
        var gone = await Http.SendAsync(Request(HttpMethod.Get, $"{GraphApi}/me/events/{created["id"]}", token.access_token));
        Assert.Equal(HttpStatusCode.NotFound, gone.StatusCode);
        Assert.Empty(Appointments(account, day));
    }

    [Fact]
    public async Task Graph_Invitation_IsAnswered()
    {
        var email = NewEmail("jan", "outlook.test");
        var token = await SignIn(new MicrosoftGraphAccountFactory().OAuth2Signin, email, "biz.branelin.dallalin://oauth2redirect");
        var day = AppDate.Today.AddDays(4);
        // Created through the test server's control endpoint, with the user in the query and no
        // token. Because the organizer is another address, the app must treat the user as an
        // attendee, not the organizer.
        var invitation = await Send(HttpMethod.Post, $"https://stubs.test/microsoft/invitations?user={Uri.EscapeDataString(email)}", null, new JsonObject
        {
            ["subject"] = "Kick-off",
            ["organizer"] = new JsonObject { ["emailAddress"] = new JsonObject { ["address"] = "olga@organizer.test", ["name"] = "Olga" } },
            ["attendees"] = new JsonArray(new JsonObject
            {
                ["emailAddress"] = new JsonObject { ["address"] = email, ["name"] = "Jan" },
                ["type"] = "required"
            }),
            ["start"] = GraphTime(day, 14),
            ["end"] = GraphTime(day, 15)
        });
        var account = await Connect<MicrosoftGraphAccount>(new MicrosoftGraphAccountFactory(), token);
        await Sync(account);

        var meeting = UnansweredInvitation(account);
        Assert.Equal("Kick-off", meeting.Subject);
        Assert.True(meeting.IsMeeting);
        Assert.False(meeting.IsUserOrganizer);
        Assert.Equal("olga@organizer.test", meeting.Organizer.EmailAddress);

        account.SetAppointmentStatus(meeting.UniqueModelID, meeting, RsvpType.Accept);
        await Sync(account);

        var onServer = await Get($"{GraphApi}/me/events/{invitation["id"]}", token.access_token);
        // Graph reports the user's own reply in responseStatus.response rather than in the
        // attendee list as Google does.
        Assert.Equal("accepted", (string)onServer["responseStatus"]["response"]);
        Assert.Equal(RsvpType.Accept, Assert.Single(Appointments(account, day)).RsvpStatus);
        Assert.Empty(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery()));
    }

    [Fact]
    public async Task OutlookRest_SignIn_SyncsEvents_AndSavesAndDeletesAnAppointment()
    {
        var email = NewEmail("lea", "outlook.test");
        // The Outlook REST account uses its own factory and redirect URI, but the same token seeds
        // and reads events through the Graph endpoints, so both see the same mailbox.
        var token = await SignIn(new MicrosoftAccountFactory().OAuth2Signin, email, "https://login.microsoftonline.com/common/oauth2/nativeclient");
        var calendarId = (string)(await Get($"{GraphApi}/me/calendars", token.access_token))["value"][0]["id"];
        var day = AppDate.Today.AddDays(3);
        await Send(HttpMethod.Post, $"{GraphApi}/me/calendars/{calendarId}/events", token.access_token, new JsonObject
        {
            ["subject"] = "Dentist",
            ["start"] = GraphTime(day, 9),
            ["end"] = GraphTime(day, 10)
        });

        var account = await Connect<MicrosoftAccount>(new MicrosoftAccountFactory(), token);
        Assert.Equal(email, account.ProviderAccountEMail);
        await Sync(account);
        Assert.Equal(9, Assert.Single(Appointments(account, day), a => a.Subject == "Dentist").AppStartDateTime.Hour);

        account.AddAppointment(Assert.Single(account.Calendars), NewAppointment("Budget review", day, 13), out _);
        await Sync(account);
        Assert.Contains(await GraphEvents(token.access_token), e => (string)e["subject"] == "Budget review");

        account.DeleteAppointment(Assert.Single(Appointments(account, day), a => a.Subject == "Budget review").UniqueModelID);
        await Sync(account);
        Assert.DoesNotContain(await GraphEvents(token.access_token), e => (string)e["subject"] == "Budget review");
        // Only Dentist is left, so the delete removed just the one appointment it named.
        Assert.Equal("Dentist", Assert.Single(Appointments(account, day)).Subject);
    }

    // Helpers --------------------------------------------------------------------------------

    private static string NewEmail(string name, string domain) => $"{name}-{Guid.NewGuid():N}@{domain}";

    /// <summary>
    /// The browser part of the sign-in: the sign-in page (which signs in the user typed there) sends
    /// the browser on to the app's redirect URL, which the app hands to GetOAuthToken.
    /// </summary>
    private static async Task<OAuth2AccessToken> SignIn(IOAuth2Signin signin, string email, string redirectUri, Func<string, string> userOnConsentPage = null)
    {
        // Adds login_hint with the URL-encoded email when the factory's URL has none, so the
        // sign-in page signs in this test's user.
        var url = signin.GetSignInUrl(email);
        if (!url.Contains("login_hint="))
        {
            url += "&login_hint=" + WebUtility.UrlEncode(email);
        }
        // A null callback, or one that returns null, leaves the URL unchanged.
        url = userOnConsentPage?.Invoke(url) ?? url;
        var response = await Http.GetAsync(url);
        Assert.Equal(HttpStatusCode.Redirect, response.StatusCode);
        var redirect = response.Headers.Location.OriginalString;
        // The code has to be the first query parameter right after the app's redirect URI.
        Assert.StartsWith(redirectUri + "?code=", redirect);

        // Gets the whole redirect URL and has to pull the code out of it itself.
        var token = await signin.GetOAuthToken(redirect);

        Assert.NotNull(token);
        Assert.False(string.IsNullOrEmpty(token.access_token));
        return token;
    }

    /// <summary>As PrideTia.Apps.ViewModels ConnectOAuthAccountDialogVM does through XCalendarApp.ApplicationControl AccountFactory: create, then store.</summary>
    private static async Task<T> Connect<T>(AccountFactoryProviderBase<T> factory, OAuth2AccessToken token) where T : class, ICalendarAccount
    {
        // Create returns the base account type, hence the cast; Init runs only after a successful
        // Create.
        var account = (T)await factory.Create(new AccountSecurityInfo { OAuth2AccessToken = token }, new AccountOptionsBase());
        ((IAccount)account).Init();
        return account;
    }

    private static async Task Sync(IAccount account)
    {
        // Runs as a user refresh with no cancellation. Both checks must pass, so any error in the
        // result fails the test even when the result code is success.
        var result = await account.Sync(CancellationToken.None, new SyncParam(SyncReason.UserRefresh));
        Assert.Empty(result.AllErrors);
        Assert.Equal(AccountSyncResultCode.Succes, result.AccountSyncResultCode);
    }

    /// <summary>
    /// Ends one hour after it starts on the same day; callers pass hours 8, 10 and 13, so hour + 1
    /// stays a valid hour.
    /// </summary>
    private static CachedAppointmentFields NewAppointment(string subject, AppDate day, int hour) => new()
    {
        Subject = subject,
        Location = "Room 4",
        StartDateTime = new TZDateTime(day.Year, day.Month, day.Day, hour, 0, 0),
        EndDateTime = new TZDateTime(day.Year, day.Month, day.Day, hour + 1, 0, 0),
        ReminderMinutesBeforeStart = 15,
        RecurrenceType = RecurrenceType.None,
    };

    /// <summary>
    /// The range runs from the day to the next day, so it holds one day's items, appointments and
    /// birthdays alike.
    /// </summary>
    private List<ICalendarItem> Items(AppDate day) =>
        _mediator.Send<CalendarItemsByDateRangeQuery, List<ICalendarItem>>(new CalendarItemsByDateRangeQuery(day, day.AddDays(1)));

    /// <summary>The day's appointments as the views list them, each opened as the app opens an item.</summary>
    private List<IAppointment> Appointments(ICalendarAccount account, AppDate day) =>
        Items(day).Where(i => i.CalendarItemType == CalendarItemType.Appointment).Select(i => (IAppointment)account.GetCalendarItem(i.UniqueModelID)).ToList();

    /// <summary>The one invitation the invites view lists as unanswered, opened as the app opens an item.</summary>
    private IAppointment UnansweredInvitation(ICalendarAccount account) =>
        (IAppointment)account.GetCalendarItem(Assert.Single(_mediator.Send<InvitesUnansweredQuery, List<InviteDataView>>(new InvitesUnansweredQuery())).UniqueModelID);

    /// <summary>
    /// Reads day and hour as local wall-clock time and converts them to UTC. For example, 10:00 at
    /// UTC+1 becomes 09:00 UTC.
    /// </summary>
    private static DateTime Utc(AppDate day, int hour) => new DateTime(day.Year, day.Month, day.Day, hour, 0, 0, DateTimeKind.Local).ToUniversalTime();

    /// <summary>
    /// Google gets the instant as a UTC string with the 'Z' suffix.
    /// </summary>
    private static JsonObject GoogleTime(AppDate day, int hour) => new() { ["dateTime"] = Utc(day, hour).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'") };

    /// <summary>
    /// Graph gets the same instant without a suffix, with the zone named separately as UTC.
    /// </summary>
    private static JsonObject GraphTime(AppDate day, int hour) => new() { ["dateTime"] = Utc(day, hour).ToString("yyyy-MM-dd'T'HH:mm:ss"), ["timeZone"] = "UTC" };

    /// <summary>The live (not cancelled) events of the user's primary Google calendar.</summary>
    private static async Task<List<JsonNode>> GoogleEvents(string email, string accessToken) =>
        (await Get($"{GoogleCalendarApi}/calendars/{Uri.EscapeDataString(email)}/events", accessToken))["items"].AsArray().ToList();

    /// <summary>The events of the user's mailbox, read as another Graph client would.</summary>
    private static async Task<List<JsonNode>> GraphEvents(string accessToken)
    {
        // Reads through the calendar view's delta request over a window from yesterday to 30 days
        // ahead, as another client would.
        var calendarId = (string)(await Get($"{GraphApi}/me/calendars", accessToken))["value"][0]["id"];
        var start = DateTime.UtcNow.AddDays(-1).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        var end = DateTime.UtcNow.AddDays(30).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'");
        var delta = await Get($"{GraphApi}/me/calendars/{calendarId}/calendarView/delta?startDateTime={start}&endDateTime={end}", accessToken);
        // Delta rounds also return deleted events marked "@removed"; leaving them out keeps only
        // the live ones.
        return delta["value"].AsArray().Where(e => e["@removed"] == null).ToList();
    }

    /// <summary>Makes every access token the stand-in gave out expired (its test-only control).</summary>
    private static async Task ExpireAccessTokens() =>
        (await Http.PostAsync("https://stubs.test/oauth/expire", null)).EnsureSuccessStatusCode();

    /// <summary>
    /// Returns a message the caller sends; a null token leaves out the Authorization header and a
    /// null body leaves out the content.
    /// </summary>
    private static HttpRequestMessage Request(HttpMethod method, string url, string accessToken, JsonObject body = null)
    {
        var request = new HttpRequestMessage(method, url);
        if (accessToken != null)
        {
            request.Headers.Authorization = new AuthenticationHeaderValue("Bearer", accessToken);
        }
        if (body != null)
        {
            request.Content = new StringContent(body.ToJsonString(), Encoding.UTF8, "application/json");
        }
        return request;
    }

    private static async Task<JsonNode> Get(string url, string accessToken)
    {
        // A failed status throws here, so a seed or read that the server refuses fails the test at
        // that call.
        var response = await Http.SendAsync(Request(HttpMethod.Get, url, accessToken));
        response.EnsureSuccessStatusCode();
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }

    private static async Task<JsonNode> Send(HttpMethod method, string url, string accessToken, JsonObject body)
    {
        // The answer is parsed as JSON and returned, which is how callers get server IDs such as
        // the created event's "id"; an empty answer body would make the parse throw.
        var response = await Http.SendAsync(Request(method, url, accessToken, body));
        response.EnsureSuccessStatusCode();
        return JsonNode.Parse(await response.Content.ReadAsStringAsync());
    }
}
