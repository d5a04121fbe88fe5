/*
 * Tests how appointments are added, edited, moved, imported and given attendees through AppHost,
 * and checks the CalDAV server the app writes to. Every test instance owns an AppHost and a random
 * tag that goes into each subject. Dispose asks the server for events containing that tag and
 * deletes them. RunWithAccount puts the first start and the CalDAV account set-up before a test's
 * commands, checks the account was added, and returns only the later outputs. Subtree, DayOf,
 * WeekDay and MonthViewDayNames cut the printed view tree into the parts a test asserts on.
 */
using System.Globalization;
using System.Net.Http;
using System.Text;
using System.Xml.Linq;
using Xunit;

namespace XCalendarApp.Tests;

/// <summary>
/// Appointments as a user handles them on the Android host (stubs/AndroidHost): the appointment
/// dialog (add, edit, delete), the month, list and week views, drag and drop, the view options and
/// the .ics and webcal links handed to the app. The calendar is the Radicale server of
/// stubs/servers.sh, added through the app's own CalDAV dialogs; each test's subjects carry a tag
/// of its own, and what a test leaves on the server is removed afterwards.
/// </summary>
public class AppointmentScreenTests : IDisposable
{
    /// <summary>
    /// These values are used both in the app's CalDAV dialog and in the test's own requests, so the
    /// test reads and cleans the same calendars the app writes.
    /// </summary>
    private const string DavServer = "https://dav.test:5232/";
    private const string DavUser = "test";
    private const string DavPassword = "test";

    /// <summary>The first start's dialogs: a theme, notifications allowed.</summary>
    private static readonly string[] FirstStart = { "select stdLvThemes 0", "tap btnAllowNotifications", "tap Allow" };

    /// <summary>The first start, then the offered account: CalDAV on Radicale, all its calendars.</summary>
    private static readonly string[] AddCalDavAccount = FirstStart.Concat(new[]
    {
        "tap CalDAV", "type txtServer " + DavServer, "type txtUserName " + DavUser, "type txtPassword " + DavPassword,
        "tap btnConnect", "tap btnDone", "tap btnClose",
    }).ToArray();

    /// <summary>
    /// One client serves every test for server set-up, queries and deletes.
    /// </summary>
    private static readonly HttpClient Http = new();

    /// <summary>
    /// xUnit creates a new class instance for each test, so each test gets its own data folder and
    /// tag.
    /// </summary>
    private readonly AppHost _app = new();
    /// <summary>
    /// The tag is T plus six hex digits. Every subject carries it, and server cleanup deletes the
    /// events whose summary contains it.
    /// </summary>
    private readonly string _tag = "T" + Guid.NewGuid().ToString("N")[..6];

    /// <summary>A day of this month, three days from today.</summary>
    private static readonly DateTime Day = DateTime.Today.AddDays(DateTime.Today.Day <= 15 ? 3 : -3);

    public void Dispose()
    {
        // Deletes each server event whose summary holds this test's tag, whether the app saved it
        // or the test uploaded it, before the data folder goes.
        RemoveFromServer(_tag);
        _app.Dispose();
    }

    [Fact]
    public void J12_AddedAppointment_ShowsInMonthAndList_ThenEdited()
    {
        var subject = "Haircut " + _tag;
        var changed = "Barber " + _tag;

        // Day is three days ahead in the first half of the month and three days back in the
        // second, so the 30th gives the 27th. Either way it stays in the month shown.
        var output = RunWithAccount(NewAppointment(subject, Day, "09:30").Concat(new[]
        {
            "menu home", "menu nav_list",
            $"tap \"{subject}\"", $"type txtSubject \"{changed}\"", "tap btn_save",
            "menu home", "menu nav_month",
        }).ToArray());

        // NewAppointment with a day and a time is 9 commands, and 7 more follow, so 16 outputs in
        // all. The save is index 16 − 8 = 8. Then +2 is the list, +5 the save after the edit, and
        // +7 the month view.
        var saved = output.Count - 8;
        Assert.Contains($"MonthCalendarItemButton \"{subject}\"", Subtree(output[saved], "(MonthViewFragment)"));
        var list = Subtree(output[saved + 2], "(ListViewFragment)");
        // The list groups items under day headings, so DayOf must find the appointment under Day's
        // heading, for example "16 WEDNESDAY".
        Assert.Equal(ListDayName(Day), DayOf(list, $"txtTitle \"{subject}\""));
        // The end shown is one hour after the 9:30 start; the test never sets an end time.
        Assert.Contains("txtSubtitle \"9:30 - 10:30", list);

        var edited = Subtree(output[saved + 5], "(ListViewFragment)");
        Assert.Equal(ListDayName(Day), DayOf(edited, $"txtTitle \"{changed}\""));
        // The edit must replace the old subject, not add a second appointment, in both the list
        // and the month view.
        Assert.DoesNotContain(subject, edited);
        var month = Subtree(output[saved + 7], "(MonthViewFragment)");
        Assert.Contains($"MonthCalendarItemButton \"{changed}\"", month);
        Assert.DoesNotContain(subject, month);
    }

    [Fact]
    public void J13_DeletedAppointment_LeavesTheList_AndStaysAway()
    {
        var subject = "Dentist " + _tag;

        // Only a subject is given, so the appointment keeps the dialog's default start.
        var output = RunWithAccount(NewAppointment(subject).Concat(new[]
        {
            "menu home", "menu nav_list", $"tap \"{subject}\"", "menu btn_delete", "tap Yes",
        }).ToArray());

        // Counting from the end: [^4] is the list, [^3] the opened appointment, [^2] the delete
        // confirmation, and [^1] the list after Yes.
        Assert.Contains($"txtTitle \"{subject}\"", output[^4]);
        Assert.Contains("Do you really want to delete this appointment?", output[^2]);
        Assert.DoesNotContain(subject, Subtree(output[^1], "(ListViewFragment)"));
        // The next start synchronises with the server: the appointment does not come back.
        Assert.DoesNotContain(subject, Subtree(_app.Run(null, "menu home", "menu nav_list")[^1], "(ListViewFragment)"));
    }

    [Fact]
    public void J14_AppointmentDraggedToAnotherDay_MovesThere()
    {
        var subject = "Drag " + _tag;
        // A new appointment starts today.
        var week = RunWithAccount(NewAppointment(subject).Concat(new[] { "menu home", "menu nav_week" }).ToArray())[^1];
        // Week titles start with the day number and a space, for example "16 Wednesday", which
        // picks out today's. The first other title of the shown week is the drop target.
        var today = WeekDayTitles(week).Single(t => t.StartsWith(DateTime.Today.Day + " ", StringComparison.Ordinal));
        var target = WeekDayTitles(week).First(t => t != today);
        Assert.Contains(subject, WeekDay(week, today));

        // Indexes include the start. 3 is the drag, which offers the move action, and 4 is the
        // week after the move.
        var output = _app.Run(null, "menu home", "menu nav_week", $"drag \"{subject}\" \"{target}\"", "tap ActionDragDropMove");

        Assert.Contains("MenuItem #ActionDragDropMove \"Move appointment\"", output[3]);
        Assert.Contains(subject, WeekDay(output[4], target));
        Assert.DoesNotContain(subject, WeekDay(output[4], today));
    }

    [Fact]
    public void J15_ItemTappedInMonthView_OpensTheAppointmentDialogWithItsData_AndShareHandsOnItsIcs()
    {
        var subject = "Lunch " + _tag;

        var output = RunWithAccount(NewAppointment(subject, Day, "09:30").Concat(new[]
        {
            $"tap \"{subject}\"", $"tap \"{subject}\"", "menu btn_share",
        }).ToArray());

        // The month view's day popup lists the day's items; its item opens the appointment.
        Assert.Contains($"txtContent \"{subject}\"", Subtree(output[^3], "(MonthDayPopupDialogFragment)"));
        // Share prints the shared file's name, then its iCalendar text, whose SUMMARY carries the
        // subject.
        Assert.Contains($"-- shared outside the app: {subject}.ics\nBEGIN:VCALENDAR", output[^1]);
        Assert.Contains($"SUMMARY:{subject}", output[^1]);
        // [^2] is the second tap, on the popup's item, which opens the edit dialog with the saved
        // date and times.
        var dialog = Subtree(output[^2], "(AppointmentDialogFragment)");
        Assert.Contains("\"Edit appointment\"", dialog);
        Assert.Contains($"txtSubject \"{subject}\"", dialog);
        Assert.Contains($"dtStart \"{Day.ToString("ddd, MMM d yyyy", CultureInfo.InvariantCulture)}\"", dialog);
        Assert.Contains("timeStart \"9:30\"", dialog);
        Assert.Contains("timeEnd \"10:30\"", dialog);
    }

    [Fact]
    public void J19_FirstDayOfWeekSetting_ReordersTheMonthView()
    {
        var output = _app.Run(null, FirstStart.Concat(new[]
        {
            "back", "menu home", "menu nav_settings", "tap osBtnViewOptions", "select vosStsWeekStartDay 2", "back", "back",
        }).ToArray());

        // FirstStart is three commands, so index 4 is the back that closes the account offer. It
        // shows the default first weekday, Sunday.
        Assert.Equal("Sun", MonthViewDayNames(output[FirstStart.Length + 1]).First());
        // [^3] is the choice of entry 2 in the week-start list, which must read Monday. [^1] is
        // the month view after settings close.
        Assert.Contains("vosStsWeekStartDay", output[^3]);
        Assert.Contains("text2 \"Monday\"", Subtree(output[^3], "(ViewOptionsSettingsDialogFragment)"));
        Assert.Equal(new[] { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" }, MonthViewDayNames(output[^1]));
        // The setting holds after a restart.
        Assert.Equal("Mon", MonthViewDayNames(_app.Run(null, "screen")[^1]).First());
    }

    [Fact]
    public void J20_IcsFileAndWebcalLink_LandInCalendars()
    {
        var party = "Party " + _tag;
        var concert = "Concert " + _tag;
        // The .ics file is written to the app's data folder and handed over by path with the
        // host's intent command.
        var file = Path.Combine(_app.DataFolder, "party.ics");
        File.WriteAllText(file, Ics(party, Day.AddHours(14)));
        // The second feed is stored on the stub server under the tag, and is later reached through
        // a webcal link.
        Http.Send(new HttpRequestMessage(HttpMethod.Put, $"https://stubs.test/webcal/{_tag}.ics")
        {
            Content = new StringContent(Ics(concert, Day.AddHours(19)), Encoding.UTF8, "text/calendar"),
        }).EnsureSuccessStatusCode();

        // Indexes: 0 is the imported file's dialog and 1 the month after saving it. 8 is the
        // webcal link's connect dialog and 9 the setup. [^4] is the month after closing, [^3] the
        // all-day insert's dialog, and [^1] the timed insert's dialog.
        var output = RunWithAccount(
            "intent " + file, "tap btn_save",
            // webcal:// is plain http: the user allows it in the security options first.
            "menu home", "menu nav_settings", "tap osBtnSecurity", "tap chkHttpsOnly", "back", "back",
            $"intent webcal://webcal.test/{_tag}.ics", "tap btnConnect", "tap btnDone", "tap btnClose",
            // Android sends an all-day event's bounds as midnight UTC of its day and of the next.
            $"insert title=\"Holiday {_tag}\" beginTime={new DateTimeOffset(Day.Ticks, TimeSpan.Zero).ToUnixTimeMilliseconds()} endTime={new DateTimeOffset(Day.AddDays(1).Ticks, TimeSpan.Zero).ToUnixTimeMilliseconds()} allDay=true",
            "tap btn_save",
            $"insert title=\"Dinner {_tag}\" beginTime={Day:yyyy-MM-dd}T19:00 endTime={Day:yyyy-MM-dd}T21:30 eventLocation=\"Harbour Street 5\" description=\"Bring wine\"");

        // The imported file opens as a new appointment with its summary and location, and it is
        // stored only by the following btn_save.
        var import = Subtree(output[0], "(AppointmentDialogFragment)");
        Assert.Contains("\"New appointment\"", import);
        Assert.Contains($"txtSubject \"{party}\"", import);
        Assert.Contains("txtLocation \"Town hall\"", import);
        Assert.Contains("timeStart \"14:00\"", import);
        Assert.Contains($"MonthCalendarItemButton \"{party}\"", Subtree(output[1], "(MonthViewFragment)"));

        // The connect dialog keeps the webcal scheme as given. The setup dialog then lists the
        // address without it.
        Assert.Contains($"txtServer \"webcal://webcal.test/{_tag}.ics\"", Subtree(output[8], "(ConnectWebCalAccountDialogFragment)"));
        Assert.Contains($"textView_description \"webcal.test/{_tag}.ics\"", Subtree(output[9], "(SetupAccountDialogFragment)"));
        Assert.Contains($"MonthCalendarItemButton \"{concert}\"", Subtree(output[^4], "(MonthViewFragment)"));

        var holiday = Subtree(output[^3], "(AppointmentDialogFragment)");
        Assert.Contains("chkIsAllDay [checked]", holiday);
        Assert.Contains($"dtStart \"{Day.ToString("ddd, MMM d yyyy", CultureInfo.InvariantCulture)}\"", holiday);
        // The exclusive end at the next midnight shows as the same day in dtEnd. An all-day
        // appointment prints no time fields.
        Assert.Contains($"dtEnd \"{Day.ToString("ddd, MMM d yyyy", CultureInfo.InvariantCulture)}\"", holiday);
        Assert.DoesNotContain("timeStart", holiday);
        // On the server, the all-day event is stored as a date without a time, DTSTART;VALUE=DATE
        // followed by yyyyMMdd.
        Assert.Contains($"DTSTART;VALUE=DATE:{Day:yyyyMMdd}", ServerEvents(_tag).Single(e => e.Ics.Contains("Holiday")).Ics);

        // Another app's INSERT of an event: a new appointment prefilled from its extras.
        var insert = Subtree(output[^1], "(AppointmentDialogFragment)");
        Assert.Contains("\"New appointment\"", insert);
        Assert.Contains($"txtSubject \"Dinner {_tag}\"", insert);
        Assert.Contains($"dtStart \"{Day.ToString("ddd, MMM d yyyy", CultureInfo.InvariantCulture)}\"", insert);
        Assert.Contains("timeStart \"19:00\"", insert);
        Assert.Contains("timeEnd \"21:30\"", insert);
        Assert.Contains("txtLocation \"Harbour Street 5\"", insert);
        Assert.Contains("txtDescription \"Bring wine\"", insert);
    }

    [Fact]
    public void J12_AttendeeChosenFromTheSuggestions_IsSavedWithTheAppointment()
    {
        // Two mailboxes on the Exchange stand-in: the user's and a colleague's, whom its directory finds.
        var user = $"anna-{_tag}@exchange.test".ToLowerInvariant();
        var colleague = $"ada-{_tag}@exchange.test".ToLowerInvariant();
        // Creates two users on the mail server stub through its users endpoint. The addresses are
        // lowercased, so the tag's capital T does not change their case.
        foreach (var (email, name) in new[] { (user, "Anna"), (colleague, "Ada " + _tag) })
            Http.PostAsync($"https://stubs.test/ews/users?email={email}&password=secret&name={Uri.EscapeDataString(name)}", null).Result.EnsureSuccessStatusCode();
        var subject = "Review " + _tag;

        // After signing in as the first user, the test creates an appointment. On tab 1, typing
        // the tag lists the matching directory entries, and select 1 takes the colleague.
        var output = _app.Run(null, FirstStart.Concat(new[]
        {
            "tap Exchange", "type txtEmailAddress " + user, "type txtPassword secret", "tap btnConnect", "tap btnDone", "tap btnClose",
            "menu menu_add", $"type txtSubject \"{subject}\"", "select tabs 1", "type search_src_text " + _tag, "select search_src_text 1", "tap btn_save",
        }).ToArray());

        // [^2] is that selection, which prints the chosen entry and adds it to the participants
        // list.
        Assert.Contains($"-- select [1] Ada {_tag} | {colleague}", output[^2]);
        Assert.Contains($"txtSubtitle \"{colleague}\"", Subtree(output[^2], "#participantsListView"));
        // The stub's items endpoint lists what the user's mailbox holds after the save, which must
        // include the subject and the colleague.
        var items = Http.GetStringAsync($"https://stubs.test/ews/items?user={user}").Result;
        Assert.Contains(subject, items);
        Assert.Contains(colleague, items);
    }

    [Fact]
    public void J12_ContactPickedOnThePeopleTab_IsAddedOnce_AndSavedAsAttendee()
    {
        var address = $"ada-{_tag}@example.org".ToLowerInvariant();

        // The same contact is picked twice, the second time with its address in capitals. A third
        // picker is then closed with back. Index 3 is the first picker start, and [^2] is the
        // cancelled one.
        var output = RunWithAccount("menu menu_add", $"type txtSubject \"Meeting {_tag}\"", "select tabs 1",
            "tap btnContactPicker", $"pick \"Ada {_tag}\" {address}",
            "tap btnContactPicker", "pick Ada " + address.ToUpperInvariant(),
            "tap btnContactPicker", "back", "tap btn_save");

        Assert.Contains("-- started for a result (request 47632): Intent { act=android.intent.action.PICK", output[3]);
        Assert.Contains("typ=vnd.android.cursor.dir/email_v2", output[3]);
        // Leaving the picker with back returns Canceled for the same request code, and nobody is
        // added.
        Assert.Contains("-- result of request 47632: Canceled", output[^2]);
        var people = Subtree(output[^2], "#participantsListView");
        Assert.Contains($"txtTitle \"Ada {_tag}\"", people);
        // Only one participant line remains; the same address in capitals is not added a second
        // time.
        Assert.Single(people.Split('\n'), l => l.Contains("#txtSubtitle \""));
        // The stored text is unfolded by removing CRLF followed by a space, since a long ATTENDEE
        // line may be folded across lines.
        Assert.Contains($"ATTENDEE;CN=Ada {_tag}:mailto:{address}", ServerEvents(_tag).Single().Ics.Replace("\r\n ", ""));
    }

    // ---- driving the app -------------------------------------------------------------------------

    /// <summary>One app run: the first start with the CalDAV account added, then the commands; the
    /// output of each command (without the start's).</summary>
    private List<string> RunWithAccount(params string[] commands)
    {
        var output = _app.Run(null, AddCalDavAccount.Concat(commands).ToArray());
        // output[9] is the answer to btnDone, the ninth set-up command, which must show the
        // account-added dialog.
        Assert.Contains("(AccountAddedDialogFragment)", output[AddCalDavAccount.Length - 1]);
        // Skipping the start and all ten set-up commands, 11 entries in all, puts the caller's
        // first command at index 0.
        return output.Skip(AddCalDavAccount.Length + 1).ToList();
    }

    /// <summary>The toolbar's add button, the subject, optionally the start day and time, save.</summary>
    private static string[] NewAppointment(string subject, DateTime? day = null, string time = null)
    {
        var commands = new List<string> { "menu menu_add", $"type txtSubject \"{subject}\"" };
        // Each picker is opened, given its value and confirmed with OK. Without a day or time, the
        // dialog's defaults stay.
        if (day != null) commands.AddRange(new[] { "tap dtStart", $"type DatePicker {day:yyyy-MM-dd}", "tap OK" });
        if (time != null) commands.AddRange(new[] { "tap timeStart", "type TimePicker " + time, "tap OK" });
        commands.Add("tap btn_save");
        return commands.ToArray();
    }

    /// <summary>
    /// Builds a one-event feed with a fresh UID and a fixed location. The local start is converted
    /// to UTC with a Z suffix and the end is one hour later; the last, empty item makes the text
    /// end with CRLF.
    /// </summary>
    private static string Ics(string subject, DateTime start) => string.Join("\r\n",
        "BEGIN:VCALENDAR", "VERSION:2.0", "PRODID:-//Tests//EN", "BEGIN:VEVENT",
        "UID:" + Guid.NewGuid(), "DTSTAMP:20250101T000000Z",
        $"DTSTART:{start.ToUniversalTime():yyyyMMdd'T'HHmmss}Z", $"DTEND:{start.AddHours(1).ToUniversalTime():yyyyMMdd'T'HHmmss}Z",
        "SUMMARY:" + subject, "LOCATION:Town hall", "END:VEVENT", "END:VCALENDAR", "");

    // ---- reading the screen ----------------------------------------------------------------------

    private static int Indent(string line) => line.Length - line.TrimStart().Length;

    /// <summary>The printed subtree of the last view whose line holds the marker.</summary>
    private static string Subtree(string screen, string marker)
    {
        var lines = screen.Split('\n');
        // The last line holding the marker is used, so a view printed again further down is the
        // one taken.
        var i = Array.FindLastIndex(lines, l => l.Contains(marker));
        Assert.True(i >= 0, $"'{marker}' is not on the screen:\n{screen}");
        var depth = Indent(lines[i]);
        // Keeps the marker's line and every following line indented deeper. A marker at indent 4
        // keeps lines at indent 6 and stops at the next line at 4 or less.
        return string.Join("\n", lines.Skip(i).Take(1).Concat(lines.Skip(i + 1).TakeWhile(l => Indent(l) > depth)));
    }

    /// <summary>The list view's day heading above the line holding the text, e.g. "16 WEDNESDAY".</summary>
    private static string DayOf(string list, string text)
    {
        var lines = list.Split('\n');
        var i = Array.FindIndex(lines, l => l.Contains(text));
        Assert.True(i >= 0, $"'{text}' is not in the list:\n{list}");
        // Picks the nearest #dayName line above the match and keeps its text from the first quote,
        // with the quotes trimmed.
        var heading = lines.Take(i).Last(l => l.Contains("#dayName "));
        return heading.Substring(heading.IndexOf('"')).Trim('"');
    }

    /// <summary>
    /// For example, a Wednesday the 16th gives "16 WEDNESDAY", the same form as DayOf's result.
    /// </summary>
    private static string ListDayName(DateTime day) => day.Day + " " + day.ToString("dddd", CultureInfo.InvariantCulture).ToUpperInvariant();

    /// <summary>The week view's day titles, e.g. "16 Wednesday".</summary>
    private static List<string> WeekDayTitles(string screen) =>
        screen.Split('\n').Where(l => l.Contains("#txtWeekDayTitle ")).Select(l => l.Substring(l.IndexOf('"')).Trim().Trim('"')).ToList();

    /// <summary>The week view's lines from a day's title to the next day's.</summary>
    private static string WeekDay(string screen, string title)
    {
        var lines = screen.Split('\n');
        var i = Array.FindIndex(lines, l => l.Contains($"#txtWeekDayTitle \"{title}\""));
        Assert.True(i >= 0, $"day '{title}' is not in the week view:\n{screen}");
        // Stops at the next day's title or at a WeekViewMonth line, so the slice holds only that
        // day's items.
        return string.Join("\n", lines.Skip(i + 1).TakeWhile(l => !l.Contains("#txtWeekDayTitle ") && !l.Contains("WeekViewMonth")));
    }

    /// <summary>The day names heading the month view's columns, left to right.</summary>
    private static List<string> MonthViewDayNames(string screen)
    {
        var names = new[] { "Sun", "Mon", "Tue", "Wed", "Thu", "Fri", "Sat" };
        // l[10..^1] strips the ten characters of TextView, the space and the opening quote, plus
        // the closing quote. Only the seven day abbreviations are kept, and at most seven, in
        // screen order.
        return Subtree(screen, "(MonthViewFragment)").Split('\n').Select(l => l.Trim())
            .Where(l => l.StartsWith("TextView \"", StringComparison.Ordinal)).Select(l => l[10..^1])
            .Where(names.Contains).Take(7).ToList();
    }

    // ---- the server ------------------------------------------------------------------------------

    /// <summary>Deletes the events whose subject holds the tag from the user's calendars on Radicale.</summary>
    private static void RemoveFromServer(string tag)
    {
        // The server returns each href as a path, which is resolved against the server root before
        // the delete.
        foreach (var (href, _) in ServerEvents(tag))
            Http.Send(Request(HttpMethod.Delete, new Uri(new Uri(DavServer), href).ToString()));
    }

    /// <summary>The events whose subject holds the tag in the user's calendars on Radicale: href and iCalendar text.</summary>
    private static List<(string Href, string Ics)> ServerEvents(string tag)
    {
        XNamespace dav = "DAV:", caldav = "urn:ietf:params:xml:ns:caldav";
        var found = new List<(string, string)>();
        // PROPFIND with Depth 1 on the user's home lists its children. Those whose resourcetype
        // holds a CalDAV calendar element are the calendars.
        var calendars = Dav("PROPFIND", DavServer + DavUser + "/", "<D:propfind xmlns:D=\"DAV:\"><D:prop><D:resourcetype/></D:prop></D:propfind>")
            .Descendants(dav + "response").Where(r => r.Descendants(caldav + "calendar").Any())
            .Select(r => (string)r.Element(dav + "href"));
        foreach (var calendar in calendars)
        {
            // A calendar-query REPORT returns the calendar data of every VEVENT whose SUMMARY text
            // matches the tag.
            var events = Dav("REPORT", new Uri(new Uri(DavServer), calendar).ToString(),
                "<C:calendar-query xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:prop><C:calendar-data/></D:prop><C:filter>" +
                "<C:comp-filter name=\"VCALENDAR\"><C:comp-filter name=\"VEVENT\"><C:prop-filter name=\"SUMMARY\">" +
                $"<C:text-match>{tag}</C:text-match></C:prop-filter></C:comp-filter></C:comp-filter></C:filter></C:calendar-query>");
            // Each response pairs its href with its calendar-data text. Single fails the test if a
            // response has no calendar-data element or more than one.
            found.AddRange(events.Descendants(dav + "response").Select(r => ((string)r.Element(dav + "href"), (string)r.Descendants(caldav + "calendar-data").Single())));
        }
        return found;
    }

    private static XDocument Dav(string method, string url, string body)
    {
        var request = Request(new HttpMethod(method), url);
        // Both PROPFIND and REPORT are sent with Depth 1.
        request.Headers.Add("Depth", "1");
        request.Content = new StringContent(body, Encoding.UTF8, "application/xml");
        using var response = Http.Send(request);
        // The status code is not checked; a reply that is not XML makes Parse throw.
        return XDocument.Parse(response.Content.ReadAsStringAsync().Result);
    }

    private static HttpRequestMessage Request(HttpMethod method, string url)
    {
        var request = new HttpRequestMessage(method, url);
        request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(DavUser + ":" + DavPassword)));
        return request;
    }
}
