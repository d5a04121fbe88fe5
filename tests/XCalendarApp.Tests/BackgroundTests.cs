using System.Globalization;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Text.Json.Nodes;
using SQLite;
using Xunit;
using HttpMethod = System.Net.Http.HttpMethod;

namespace XCalendarApp.Tests;

/// <summary>
/// What the app does while the user is not looking, on the Android host (stubs/AndroidHost): the hourly
/// background sync and its re-arming at boot, push messages and the device registration, reminder
/// notifications and the home-screen widgets. Each test connects a CalDAV account on the Radicale server of
/// stubs/servers.sh through the app's own dialogs, to a calendar of its own (its full address), and puts the
/// server's side of things there with plain HTTP.
/// </summary>
public class BackgroundTests : IDisposable
{
    private const string DavServer = "https://dav.test:5232/";
    private const string DavUser = "test";
    private const string DavPassword = "test";

    private static readonly HttpClient Http = new();

    private readonly AppHost _app = new();
    private readonly string _calendarUrl = DavServer + DavUser + "/" + Guid.NewGuid().ToString("N") + "/";

    public BackgroundTests()
    {
        Dav(new HttpMethod("MKCALENDAR"), _calendarUrl, "application/xml",
            "<?xml version=\"1.0\"?><C:mkcalendar xmlns:D=\"DAV:\" xmlns:C=\"urn:ietf:params:xml:ns:caldav\"><D:set><D:prop>" +
            "<D:displayname>Background</D:displayname>" +
            "<C:supported-calendar-component-set><C:comp name=\"VEVENT\"/></C:supported-calendar-component-set></D:prop></D:set></C:mkcalendar>");
    }

    public void Dispose()
    {
        Dav(HttpMethod.Delete, _calendarUrl, null, null);
        _app.Dispose();
    }

    [Fact]
    public void BackgroundSync_AfterBoot_TheHourlySyncIsArmedAgain_AndBringsTheServersChange()
    {
        _app.Run(null, ConnectAccount());
        PutAllDayEvent("Harvest festival");
        // The night passes with the phone off: the calendar was last fetched nine hours ago, longer than the
        // background interval of a CalDAV account.
        using (var db = new SQLiteConnection(Path.Combine(_app.DataFolder, "DallaLin.db")))
            db.Execute("UPDATE Calendar SET LastReceiveAttemptUtcTicks = ?", DateTime.UtcNow.AddHours(-9).Ticks);

        var output = _app.Run("--closed", "widget agenda", "alarm", "broadcast BOOT_COMPLETED", "alarm", "alarm all", "widget agenda");

        Assert.DoesNotContain("Harvest festival", output[1]);
        Assert.Contains("0 set", output[2]);
        Assert.Matches("every 3600000 ms: .*StartServiceRequestPublisher", output[4]);
        Assert.Contains("-- alarm fired: ", output[5]);
        Assert.DoesNotContain("error", output[5]);
        Assert.Contains("\"Harvest festival\"", output[6]);
    }

    [Fact]
    public async Task PushMessage_SyncsTheCalendarItNames_OnARegisteredDevice()
    {
        _app.Run(null, ConnectAccount());
        var prefs = JsonNode.Parse(File.ReadAllText(Path.Combine(_app.DataFolder, "shared_prefs", "biz.branelin.dallalin_preferences.json")));
        var deviceId = prefs["ApplicationID"][1].GetValue<string>();
        var devices = JsonNode.Parse(await Http.GetStringAsync("https://stubs.test/push/devices")).AsArray();
        Assert.Contains(devices, d => (string)d["DeviceID"] == deviceId && !string.IsNullOrEmpty((string)d["ChannelUri"]));
        PutAllDayEvent("Concert in the park");

        var output = _app.Run("--closed", "widget agenda",
            $"push account_provider_id={DavUser}|{_calendarUrl} calendar_provider_id={_calendarUrl}", "widget agenda");

        Assert.DoesNotContain("Concert in the park", output[1]);
        Assert.DoesNotContain("error", output[2]);
        Assert.Contains("\"Concert in the park\"", output[3]);
    }

    [Fact]
    public void Reminder_PostsItsNotificationWhenTheAlarmFires_AndTheTapOpensTheAppointment()
    {
        // Half an hour from now, so its reminder (15 minutes before, the default) is still to come. The user saves
        // it and leaves the app; then the reminder's alarm goes off.
        var start = DateTime.Now.AddMinutes(30);

        var output = _app.Run(null, ConnectAccount().Concat(new[]
        {
            "menu menu_add", "type txtSubject Dentist appointment",
            "tap dtStart", "type DatePicker " + start.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture), "tap OK",
            "tap timeStart", "type TimePicker " + start.ToString("HH:mm", CultureInfo.InvariantCulture), "tap OK",
            "tap btn_save", "back", "alarm all", "notifications", "tapnotification 0",
        }).ToArray());

        Assert.Matches(@"(?m)^\[0\] Dentist appointment: .*" + start.ToString("H:mm", CultureInfo.InvariantCulture), output[^2]);
        Assert.Contains("/open-appointment", output[^1]);
        Assert.Matches("(?s)AppointmentDialogFragment.*#txtSubject \"Dentist appointment\"", output[^1]);
    }

    [Fact]
    public void Widgets_ListTheDaysAppointments_AndTheirButtonsOpenTheApp()
    {
        PutAllDayEvent("Picnic");
        _app.Run(null, ConnectAccount());
        // The 15th shows once in any month's grid (the days of the months around it do not reach it).
        var fifteenth = new DateTime(DateTime.Today.Year, DateTime.Today.Month, 15);

        var agenda = _app.Run("--closed", "widget agenda", "tap Picnic", "back", "back", "tap btnAdd");
        var month = _app.Run("--closed", "widget month", "tap 15", "back", "tap txtHeader");

        Assert.Matches("#txtDay \"Today\"(\\s.*){1,3}#txtSubject \"Picnic\"", agenda[1]);
        Assert.Matches("(?s)AppointmentDialogFragment.*#txtSubject \"Picnic\"", agenda[2]);
        Assert.Contains("#appointment_toolbar \"New appointment\"", agenda[5]);
        Assert.Contains("#txtCalendarItem \"Picnic\"", month[1]);
        Assert.Contains("DayViewFragment", month[2]);
        Assert.Contains(fifteenth.ToString("dddd d", CultureInfo.InvariantCulture), month[2]);
        Assert.Contains("MonthViewFragment", month[4]);
    }

    /// <summary>The user adds the CalDAV account by its calendar's full address (Advanced) and closes the
    /// dialogs.</summary>
    private string[] ConnectAccount() => new[]
    {
        "back", "tap btnAllowNotifications", "tap Allow", "tap CalDAV", "tap btnAdvanced", "select serverUrlTypeSpinner 1",
        "type txtServer " + _calendarUrl, "type txtUserName " + DavUser, "type txtPassword " + DavPassword,
        "tap btnConnect", "tap btnDone", "tap btnClose",
    };

    private void PutAllDayEvent(string summary)
    {
        var day = DateTime.Today;
        var uid = Guid.NewGuid().ToString("N");
        Dav(HttpMethod.Put, _calendarUrl + uid + ".ics", "text/calendar",
            "BEGIN:VCALENDAR\r\nVERSION:2.0\r\nPRODID:-//XCalendarApp.Tests//EN\r\nBEGIN:VEVENT\r\n" +
            $"UID:{uid}\r\nDTSTAMP:{DateTime.UtcNow:yyyyMMdd'T'HHmmss'Z'}\r\n" +
            $"DTSTART;VALUE=DATE:{day:yyyyMMdd}\r\nDTEND;VALUE=DATE:{day.AddDays(1):yyyyMMdd}\r\n" +
            $"SUMMARY:{summary}\r\nEND:VEVENT\r\nEND:VCALENDAR\r\n");
    }

    private static void Dav(HttpMethod method, string url, string contentType, string body)
    {
        using var request = new HttpRequestMessage(method, url);
        request.Headers.Authorization = new AuthenticationHeaderValue("Basic",
            Convert.ToBase64String(Encoding.UTF8.GetBytes(DavUser + ":" + DavPassword)));
        if (body != null)
            request.Content = new StringContent(body, Encoding.UTF8, contentType);
        using var response = Http.Send(request);
        response.EnsureSuccessStatusCode();
    }
}
