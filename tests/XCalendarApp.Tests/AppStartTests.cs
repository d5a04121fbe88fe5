/*
 * Drives the whole app through AppHost, typing commands as a user would and checking the screen
 * each command prints. The index of an output matches the index of its command. StartAndRun puts
 * the shared first-start commands and a chosen ending before a test's own commands, then drops
 * their outputs. PutFeed uploads a uniquely named iCalendar feed to the WebCal stub server, and
 * SubscribeTo adds that feed as an internet calendar during the first start. Tests that call Run
 * twice on one AppHost depend on its data folder keeping the app's state from one run to the next.
 */
using System.Globalization;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// The app as a user runs it (stubs/start.sh): the Android host starts MainActivity.
/// </summary>
public class AppStartTests
{
    /// <summary>The first start's dialogs: a theme, the notification permission, then the choose-account offer.</summary>
    private static readonly string[] FirstStart = ["select stdLvThemes 3", "tap btnAllowNotifications", "tap Allow"];

    [Fact]
    public void FirstStart_ShowsTheStartupDialogs_ThenTheMonthView()
    {
        using var app = new AppHost();

        // Run puts the start's output at 0 and command k's output at k+1. So 1 is the theme pick,
        // 2 the allow button, 3 the answer to the system permission dialog, and 4 the closing
        // back.
        var output = app.Run(null, [.. FirstStart, "back"]);

        // The launcher start alone already prints the startup dialog over the month view.
        Assert.Contains("FirstStartupDialogFragment", output[0]);
        Assert.Contains("MonthViewFragment", output[0]);
        Assert.Contains("ImageView #imageView src=bg_cherryblossom", output[1]);
        Assert.Contains("AllowNotificationsDialogFragment", output[1]);
        Assert.Contains("System dialog: allow the app android.permission.POST_NOTIFICATIONS?", output[2]);
        Assert.Contains("ChooseAccountDialogFragment", output[3]);
        Assert.Contains("TextView #textView_title \"Internet calendar\"", output[3]);
        // Without the --onetask option, the account offer has no Tasks entry.
        Assert.DoesNotContain("\"Tasks\"", output[3]);
        Assert.DoesNotContain("DialogFragment", output[4]);
        Assert.Contains("(MonthViewFragment)", output[4]);
        // Once the last dialog is gone, only the month view remains. It is titled by MonthTitle
        // for the current month, which is just the month name because the month is in this year.
        Assert.Contains($"TextView \"{MonthTitle(DateTime.Today)}\"", output[4]);
    }

    [Fact]
    public void Drawer_OpensTheViews_AndMonthPagingAndTodayChangeTheMonthShown()
    {
        using var app = new AppHost();

        // StartAndRun drops the first start, so output[k] belongs to command k. Indexes 0 to 5 are
        // the drawer entries, 6 closes settings, 7 returns to the month view, 8 pages forward and
        // 9 jumps back to today.
        var output = StartAndRun(app, ["back"], "menu nav_week", "menu nav_day", "menu nav_year", "menu nav_list",
            "menu nav_invites", "menu nav_settings", "back", "menu nav_month", "select dvf_page 61", "menu menu_today");

        Assert.Contains("(WeekViewFragment)", output[0]);
        Assert.Contains("(DayViewFragment)", output[1]);
        Assert.Contains("(YearViewFragment)", output[2]);
        Assert.Contains($"TextView #txtTitle \"{DateTime.Today.Year}\"", output[2]);
        Assert.Contains("(ListViewFragment)", output[3]);
        Assert.Contains("(InvitesViewFragment)", output[4]);
        Assert.Contains("TextView #lblResultsText \"No invites\"", output[4]);
        Assert.Contains("(OptionsSettingsDialogFragment)", output[5]);
        Assert.Contains("(MonthViewFragment)", output[7]);
        // The month pager shows the current month on page 60 and the next month on page 61. From
        // December, page 61 is January of the next year, so MonthTitle adds the year. menu_today
        // returns to page 60.
        Assert.Contains("page 61: MonthViewMonth", output[8]);
        Assert.Contains($"TextView \"{MonthTitle(DateTime.Today.AddMonths(1))}\"", output[8]);
        Assert.Contains("page 60: MonthViewMonth", output[9]);
        Assert.Contains($"TextView \"{MonthTitle(DateTime.Today)}\"", output[9]);
    }

    [Fact]
    public void CategoryFilter_HidesTheCalendarsAppointments()
    {
        using var app = new AppHost();
        // The appointment is on the 15th of this month, so it is in the month view shown at start
        // whatever today's date is.
        var feed = PutFeed("Family", ("Team lunch", new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15)));

        var output = StartAndRun(app, SubscribeTo(feed), "menu menu_filter", "tap chkFilter", "back");

        // output[0] is the filter menu's screen. It still prints the month view's item, and it
        // lists the feed's calendar under its X-WR-CALNAME.
        Assert.Contains("MonthCalendarItemButton \"Team lunch\"", output[0]);
        Assert.Contains("TextView #tvName \"Family\"", output[0]);
        Assert.Contains("AppCompatCheckBox #chkFilter [unchecked]", output[1]);
        // Once the calendar is unchecked and the filter closed, its appointment is gone from the
        // month view.
        Assert.DoesNotContain("Team lunch", output[2]);
    }

    [Fact]
    public void Search_FindsAnAppointment()
    {
        // The default licence config asks a licence only of Dutch users ("nl"); for every other
        // language licensing starts in 2099, so search opens without the purchase dialog.
        using var app = new AppHost();
        // One appointment is a week ahead and one a week back, so each falls on only one of the
        // two search tabs.
        var feed = PutFeed("Health", ("Dentist visit", DateTime.Today.AddDays(7)), ("Old dentist bill", DateTime.Today.AddDays(-7)));

        // Indexes: 0 opens search, 1 types the query, 2 switches to tab 1 (the Past tab), and 3
        // opens the past event.
        var output = StartAndRun(app, SubscribeTo(feed), "menu nav_search", "type txtSearch dentist", "select tabSearch 1", "tap \"Old dentist bill\"");

        Assert.Contains("(SearchViewFragment)", output[0]);
        Assert.DoesNotContain("PurchasePremium", output[0]);
        // The Future tab finds only what is to come, the Past tab only what has been.
        Assert.Contains("TextView #txtSearchItem \"Dentist visit\"", output[1]);
        Assert.DoesNotContain("Old dentist bill", output[1]);
        Assert.Contains("TextView #txtSearchItem \"Old dentist bill\"", output[2]);
        Assert.DoesNotContain("Dentist visit", output[2]);
        // The subscription's event opens read-only with its fields.
        Assert.Contains("txtSubject \"Old dentist bill\" [disabled]", output[3]);
        Assert.Contains($"dtStart \"{DateTime.Today.AddDays(-7).ToString("ddd, MMM d yyyy", CultureInfo.InvariantCulture)}\" [disabled]", output[3]);
        Assert.Contains("timeStart \"10:00\" [disabled]", output[3]);
    }

    [Fact]
    public void ApplicationMessages_ShowTheBatteryOptimisationMessage()
    {
        using var app = new AppHost();
        // This first run only completes the startup dialogs. The data folder keeps that state, so
        // the next Run is a second start.
        app.Run(null, [.. FirstStart, "back"]);

        // The second start checks the messages and shows a new one by itself.
        var output = app.Run(null, "back", "back", "menu home", "menu nav_messages", "tap btnAction");

        // Here output[0] is the start. 1 is the back that dismisses the message shown by itself, 3
        // the drawer with the unread count, and 5 the message's action.
        Assert.Contains("TextView #txtSubject \"Battery optimisation\"", output[1]);
        Assert.Contains("MenuItem #nav_messages \"Messages\" badge=\"1\"", output[3]);
        Assert.Contains("(ApplicationMessageDetailsDialogFragment)", output[4]);
        // The action leaves the app with the system intent for a battery-optimisation exemption;
        // the host reports the intent without handling it.
        Assert.Contains("started outside the app: Intent { act=android.settings.REQUEST_IGNORE_BATTERY_OPTIMIZATIONS", output[5]);
    }

    [Fact]
    public void ApplicationMessages_AfterNotificationsWereDenied_OfferTheNotificationSettings()
    {
        using var app = new AppHost();
        // This is the same first start, but with the system permission denied. On the next start
        // the drawer counts two messages instead of one.
        app.Run(null, "select stdLvThemes 3", "tap btnAllowNotifications", "tap \"Don't allow\"", "back");

        var output = app.Run(null, "back", "back", "menu home", "menu nav_messages", "tap \"Notifications turned off\"", "tap btnAction");

        // Indexes include the start: 3 is the drawer, 5 the details of the tapped message, and 6
        // its action.
        Assert.Contains("MenuItem #nav_messages \"Messages\" badge=\"2\"", output[3]);
        Assert.Contains("TextView #txtSubject \"Notifications turned off\"", output[5]);
        Assert.Contains("started outside the app: Intent { act=android.settings.APP_NOTIFICATION_SETTINGS", output[6]);
    }

    [Fact]
    public void AccountSettings_ListTheAccount_AndRemoveIt()
    {
        using var app = new AppHost();
        var feed = PutFeed("Work", ("Planning", new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15)));
        // The account list shows the subscription by its address without the scheme, and the test
        // taps it by that text.
        var address = $"webcal.test/{feed}.ics";

        // Indexes: 0 is the account list, 1 the account's page, 2 the confirmation, 3 the month
        // view after removal, and 4 the account list again.
        var output = StartAndRun(app, SubscribeTo(feed), "menu nav_accounts", $"tap {address}", "tap btnRemoveAccount", "tap Yes", "menu nav_accounts");

        Assert.Contains("(AccountSettingsDialogFragment)", output[0]);
        Assert.Contains($"TextView #textView_description \"{address}\"", output[0]);
        Assert.Contains("Button #btnRemoveAccount \"Remove account\"", output[1]);
        Assert.Contains("Do you really want to remove this account?", output[2]);
        // Removing the account also removes its appointments from the month view.
        Assert.DoesNotContain("Planning", output[3]);
        Assert.Contains("(AccountSettingsDialogFragment)", output[4]);
        Assert.DoesNotContain(address, output[4]);
    }

    [Fact]
    public void Info_OpensAboutAndContact()
    {
        using var app = new AppHost();

        // Indexes: 0 is info, 1 about, 2 back to info, 3 contact, and 4 the mail button, which
        // leaves the app with a mailto VIEW intent.
        var output = StartAndRun(app, ["back"], "menu nav_info", "tap btnAbout", "back", "tap btnContact", "tap btnMailUs");

        Assert.Contains("(InfoDialogFragment)", output[0]);
        Assert.Contains("(AboutDialogFragment)", output[1]);
        Assert.Contains("TextView #android:text1 \"Version\"", output[1]);
        Assert.Contains("(ContactDialogFragment)", output[3]);
        Assert.Contains("started outside the app: Intent { act=android.intent.action.VIEW dat=mailto:support.android@calendarapp.example", output[4]);
    }

    [Fact]
    public void PremiumPurchase_ShowsThePrice_AndStaysLockedWhileTheStoreTakesNoPayment()
    {
        // Dutch users need a licence (the licence config).
        using var app = new AppHost { Environment = { ["LANG"] = "nl_NL.UTF-8" } };

        // AppHost.Environment passes LANG to the host process, so the app runs as a Dutch device.
        // Indexes: 0 is the locked search, 1 the failed purchase, 2 the restore that finds no
        // licence, and 5 search opened again from the drawer.
        var output = StartAndRun(app, ["back"], "menu nav_search", "tap btnGoPremium", "tap btnRestore", "back", "menu home", "menu nav_search");

        // The price is written with a decimal comma, as the Dutch culture writes it.
        Assert.Contains("Button #btnGoPremium \"Go premium € 2,99\"", output[0]);
        Assert.Contains("The premium product could not be purchased", output[1]);
        Assert.Contains("TextView #txtAlert \"No licence was found.\"", output[2]);
        Assert.Contains("(PurchasePremiumDialogFragment)", output[5]);
        // Without a licence, search opens the purchase dialog again instead of the search view.
        Assert.DoesNotContain("(SearchViewFragment)", output[5]);
    }

    [Fact]
    public void OneTask_TheTasksAccountShowsItsListsAndDueTasks_AndATaskOpensInOneTask()
    {
        // One Task installed, with the README's example store (stubs/onetask/OneTaskEvents.sql).
        using var app = new AppHost();
        // The store is in the data folder, so AppHost.Dispose deletes it with everything else.
        var store = Path.Combine(app.DataFolder, "OneTaskEvents.db");
        // The store is built from the repository's SQL script before the app starts. --onetask
        // then gives its path to the host.
        Sqlite(store, File.ReadAllText(Path.Combine(AppHost.RepositoryRoot(), "stubs", "onetask", "OneTaskEvents.sql")));
        app.Options.AddRange(["--onetask", store]);

        // The first-start ending takes the Tasks offer and waits for the import. Index 0 shows
        // both task lists checked, 2 is the list view, and 3 is a tapped task. The tapped task
        // leaves the app as a VIEW intent with the task's id instead of opening a dialog.
        var output = StartAndRun(app, ["tap Tasks", "wait 1500"], "tap btnDone", "tap btnClose", "menu nav_list", "tap \"☑️ Pay rent\"");
        // One Task appends a change as a new event.
        Sqlite(store, "INSERT INTO TaskItemEvents VALUES (4, 'UpsertTaskItemV1', 'rent', '{\"AccountId\":\"home\",\"Title\":\"Pay the rent\",\"EndDate\":\"' || date('now', '+3 days') || '\"}');");
        // The row appended above as event 4 renames the task and sets its end date to three days
        // from now, computed by sqlite's date function. After a sync, the list must show only the
        // new title. This run's output starts with the start, so index 2 is the list.
        var changed = app.Run(null, "menu nav_sync", "menu nav_list");

        Assert.Contains("AppCompatCheckBox #chkName \"Tasks Home\" [checked]", output[0]);
        Assert.Contains("AppCompatCheckBox #chkName \"Tasks Work\" [checked]", output[0]);
        // The list shows a task two days from today, from 14:00 to 14:30, and does not show Water
        // plants.
        Assert.Contains($"#dayName \"{DateTime.Today.AddDays(2).Day} ", output[2]);
        Assert.Contains("TextView #txtSubtitle \"14:00 - 14:30", output[2]);
        Assert.DoesNotContain("Water plants", output[2]);
        Assert.Contains("started outside the app: Intent { act=android.intent.action.VIEW dat=biz.brightforge.onetask:/open-task?id=rent", output[3]);
        Assert.Contains("TextView #txtTitle \"☑️ Pay the rent\"", changed[2]);
        Assert.DoesNotContain("Pay rent", changed[2]);
    }

    private static void Sqlite(string file, string sql)
    {
        // Pipes the SQL into the sqlite3 command-line tool, which creates the database file if it
        // is missing. Closing standard input ends the session, and any non-zero exit code fails
        // the test.
        using var sqlite3 = System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo("sqlite3", file) { RedirectStandardInput = true });
        sqlite3.StandardInput.Write(sql);
        sqlite3.StandardInput.Close();
        sqlite3.WaitForExit();
        Assert.Equal(0, sqlite3.ExitCode);
    }

    [Fact]
    public void FixedCalDavServers_AreAddedThroughTheirOwnDialogs_AndICloudBringsTheContactsBirthdays()
    {
        // stubs/servers.sh: the users of iCloud, mailbox.org, GMX and Yahoo on Radicale, each with a weekly event;
        // two birthdays of this test in the iCloud user's address book, one without a year.
        using var app = new AppHost();
        // A short random tag separates this run's cards from other runs' cards in the shared
        // address book, and lets the finally block delete exactly these two.
        var tag = "B" + Guid.NewGuid().ToString("N")[..6];
        // The birthdays fall tomorrow and the day after, so both appear among the upcoming items
        // in the list view.
        var (withYear, withoutYear) = (DateTime.Today.AddDays(1), DateTime.Today.AddDays(2));
        var contacts = "https://dav.test:5232/anna@icloud.com/contacts/";
        // One card has a full birth date in 1985 with tomorrow's month and day. The other uses the
        // vCard form with no year, two dashes followed by MMdd.
        PutVCard(contacts + tag + "a.vcf", $"Ada {tag}", $"1985-{withYear:MM-dd}");
        PutVCard(contacts + tag + "b.vcf", $"Grace {tag}", $"--{withoutYear:MMdd}");
        // Each provider's block is ten commands. It connects first with a wrong password, which
        // must fail at offset 5, then with the right password, and then closes its dialogs.
        string[] Add(string type, string user, string password) =>
            ["menu nav_accounts", "tap btnAddAccount", $"tap {type}", "type txtUserName " + user, "type txtPassword wrong-password", "tap btnConnect",
             "type txtPassword " + password, "tap btnConnect", "tap btnDone", "tap btnClose"];

        // The cards are deleted in finally, so a failing assertion does not leave them in the
        // address book.
        try
        {
            var output = StartAndRun(app, ["back"],
                [.. Add("mailbox.org", "anna@mailbox.org", "mailbox"), .. Add("GMX", "anna@gmx.de", "gmx"), .. Add("Yahoo", "anna@yahoo.com", "yahoo"),
                 "menu nav_accounts", "tap btnAddAccount", "tap iCloud", "type txtUserName anna@icloud.com", "type txtPassword secret", "tap btnConnect",
                 "type txtPassword abcd-efgh-ijkl-mnox", "tap btnConnect", "tap Cancel", "type txtPassword abcd-efgh-ijkl-mnop", "tap btnConnect", "tap btnDone", "tap btnClose",
                 "menu nav_list", $"tap \"🎂 Grace {tag}\""]);

            // The blocks start at 0, 10 and 20, so their failures are at 5, 15 and 25. The last
            // provider's block starts at 30. A password of the wrong form is rejected at 35 and a
            // well-formed wrong one at 37. Cancel comes at 38 and success at 40.
            foreach (var (i, type) in new[] { (5, "MailboxOrg"), (15, "GMX"), (25, "Yahoo"), (37, "iCloud") })
                Assert.Contains($"txtStatus \"The {type} account could not be added: Not authorized\"", output[i]);
            Assert.Contains("txtStatus \"An app-specific password looks like xxxx-xxxx-xxxx-xxxx.\"", output[35]);
            Assert.Contains("AppCompatCheckBox #chkContactsSync \"Synchronise birthdays of contacts\" [checked]", output[40]);
            // The second to last command opens the list view; the last opens the yearless
            // birthday.
            var list = output[^2];
            foreach (var server in new[] { "mailbox.org", "gmx.de", "yahoo.com", "icloud.com" })
                Assert.Contains($"TextView #txtTitle \"Weekly call ({server})\"", list);
            // The birthday with a year shows the age reached, which is the birthday's year minus
            // 1985. For example, 2030 gives 45.
            Assert.Contains($"TextView #txtTitle \"🎂 Ada {tag} ({withYear.Year - 1985})\"", list);
            // The card without a year shows no age in its title.
            Assert.Contains($"TextView #txtTitle \"🎂 Grace {tag}\"", list);
            Assert.Contains($"TextView #db_txt_Name \"Grace {tag}\"", output[^1]);
            // Opening the yearless birthday shows its day and full month name, formatted with the
            // invariant culture.
            Assert.Contains(withoutYear.ToString("dd MMMM", CultureInfo.InvariantCulture), output[^1]);
        }
        finally
        {
            using var http = new HttpClient();
            // Both cards are deleted with the same Basic authorization used to upload them.
            foreach (var card in new[] { "a", "b" })
                http.Send(DavRequest(HttpMethod.Delete, contacts + tag + card + ".vcf"));
        }
    }

    private static void PutVCard(string url, string name, string birthday)
    {
        using var http = new HttpClient();
        var request = DavRequest(HttpMethod.Put, url);
        // Builds a minimal vCard 3.0 whose UID is the file name without .vcf, so each URL holds
        // its own card. If the server rejects the upload, EnsureSuccessStatusCode fails the test.
        request.Content = new StringContent($"BEGIN:VCARD\r\nVERSION:3.0\r\nUID:{Path.GetFileNameWithoutExtension(url)}\r\nFN:{name}\r\nN:{name};;;;\r\nBDAY:{birthday}\r\nEND:VCARD\r\n",
            System.Text.Encoding.UTF8, "text/vcard");
        http.Send(request).EnsureSuccessStatusCode();
    }

    /// <summary>
    /// Basic authorization as the address book's owner, shared by PutVCard and the cleanup deletes.
    /// </summary>
    private static HttpRequestMessage DavRequest(HttpMethod method, string url) => new(method, url)
    {
        Headers = { Authorization = new("Basic", Convert.ToBase64String(System.Text.Encoding.UTF8.GetBytes("anna@icloud.com:abcd-efgh-ijkl-mnop"))) },
    };

    [Fact]
    public void MicrosoftSignIn_TakesTheRedirectAsTheServerSendsIt_AndADeniedSignInShowsItsMessage()
    {
        using var app = new AppHost();

        // The redirect comes as biz.branelin.dallalin://oauth2redirect?... (no slash after the host).
        var denied = StartAndRun(app, [], "tap \"Microsoft 365\"", "intent biz.branelin.dallalin://oauth2redirect?error=access_denied");
        // This second run starts on the same data folder. The host's browser command answers with
        // a redirect carrying a code, which reaches MainActivity and opens the setup dialog.
        // Indexes include the start: 2 is the browser and 3 is btnDone.
        var output = app.Run(null, "tap \"Microsoft 365\"", "browser", "tap btnDone");

        // The first-start ending is empty, so denied[0] is the tap on the offer and denied[1] is
        // the error message from the redirect.
        Assert.Contains("The MicrosoftGraph account could not be added: access_denied", denied[1]);
        Assert.Contains("intent to MainActivity: Intent { act=android.intent.action.VIEW dat=biz.branelin.dallalin://oauth2redirect?code=", output[2]);
        Assert.Contains("(SetupAccountDialogFragment)", output[2]);
        Assert.Contains("(AccountAddedDialogFragment)", output[3]);
    }

    [Fact]
    public void DebugDialogs_Open_AndTheLogShowsWhatRanAfterLoggingWasSwitchedOn()
    {
        using var app = new AppHost();
        // Both appointments are today, so both are in the list view opened later.
        var feed = PutFeed("Work", ("Planning", DateTime.Today), ("Review", DateTime.Today));

        // Indexes: 4 turns logging on, 7 syncs, and 10 opens the log. 12 turns debugging on. 17
        // and 21 open the debug dialog of each appointment.
        var output = StartAndRun(app, SubscribeTo(feed), "menu nav_info", "tap btnDebug", "tap btnViewTestColors", "back", "tap chkLogging",
            "back", "back", "menu nav_sync", "menu nav_info", "tap btnDebug", "tap btnViewLogfile",
            "back", "tap chkDebug", "back", "back", "menu nav_list", "tap Planning", "menu btn_debug", "back", "back", "tap Review", "menu btn_debug");

        Assert.Contains("(DebugSettingsDialogFragment)", output[1]);
        Assert.Contains("(TestColorsDialogFragment)", output[2]);
        Assert.Contains("Switch #chkLogging \"Logging\" [checked]", output[4]);
        Assert.Contains("(ViewLogfileDialogFragment)", output[10]);
        // The log is read after logging was turned on at 4, so it must hold what the sync at 7
        // ran.
        Assert.Contains("Widget/Notification scheduling", output[10]);
        // With debugging on, an appointment's Debug shows its calendar's and its own stored rows.
        foreach (var (debug, subject) in new[] { (output[17], "Planning"), (output[21], "Review") })
        {
            Assert.Contains("(DebugAppointmentDialogFragment)", debug);
            Assert.Contains("<CalendarEntity", debug);
            Assert.Contains($"<Subject>{subject}</Subject>", debug);
        }
    }

    /// <summary>Runs the first start with its own ending, then the commands; returns each command's output.</summary>
    private static List<string> StartAndRun(AppHost app, string[] firstStartEnd, params string[] commands)
    {
        // The commands run in one process, so the first start, its ending and the test's commands
        // share a single run.
        var output = app.Run(null, [.. FirstStart, .. firstStartEnd, .. commands]);
        // This drops the start's output and the outputs of FirstStart and the ending. With the
        // ending ["back"], that is 1 + 3 + 1 = 5 entries, so index 0 is the first command's
        // output.
        return output.Skip(1 + FirstStart.Length + firstStartEnd.Length).ToList();
    }

    /// <summary>Takes the choose-account offer of the first start: an internet calendar at the feed's address.</summary>
    private static string[] SubscribeTo(string feed) =>
        ["tap \"Internet calendar\"", $"type txtServer https://webcal.test/{feed}.ics", "tap btnConnect", "tap btnDone", "tap btnClose"];

    /// <summary>Puts a calendar feed with one-hour appointments at 10:00 UTC on the stand-in; returns its name.</summary>
    private static string PutFeed(string calendarName, params (string Subject, DateTime Day)[] appointments)
    {
        // The stub server keeps every uploaded feed in one in-memory dictionary, so a name built
        // from a new GUID keeps each test's feed apart.
        var name = "app-" + Guid.NewGuid().ToString("N");
        var ics = "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//tests//EN\r\nX-WR-CALNAME:" + calendarName + "\r\n";
        foreach (var (subject, day) in appointments)
        {
            // Each event gets a fresh UID. Its day is formatted invariantly as yyyyMMdd, and the Z
            // suffix makes 10:00 to 11:00 a UTC time.
            ics += "BEGIN:VEVENT\r\nUID:" + Guid.NewGuid() + "\r\nDTSTAMP:20260101T000000Z\r\n" +
                   "DTSTART:" + day.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "T100000Z\r\n" +
                   "DTEND:" + day.ToString("yyyyMMdd", CultureInfo.InvariantCulture) + "T110000Z\r\n" +
                   "SUMMARY:" + subject + "\r\nEND:VEVENT\r\n";
        }
        ics += "END:VCALENDAR\r\n";
        using var http = new HttpClient();
        // The PUT stores the feed on the stub server, which then serves it under the same name on
        // its WebCal host. Any status other than success fails the test.
        http.PutAsync($"https://stubs.test/webcal/{name}.ics", new StringContent(ics)).Result.EnsureSuccessStatusCode();
        return name;
    }

    /// <summary>The month title as the month view shows it: the name, with the year when it is not this year's.</summary>
    private static string MonthTitle(DateTime month) =>
        month.Year == DateTime.Today.Year ? month.ToString("MMMM") : month.ToString("MMM yyyy");
}
