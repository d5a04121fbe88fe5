// Stands in for Google sign-in (https://accounts.google.com/o/oauth2/auth and /o/oauth2/token, as
// XCalendarApp.GoogleProvider OAuth2GoogleSettings/OAuth2GoogleSignin use them) and the user info endpoint
// https://www.googleapis.com/oauth2/v1/userinfo (XCalendarApp.GoogleProvider GoogleApi.GetCurrentUser). Also holds the
// in-memory Google users that GoogleCalendar and GooglePeople answer from. Sign-in signs in the user
// named by login_hint, else test@gmail.test; each user starts with one primary calendar.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public class GoogleUser
{
    public string Id;
    public string Email;
    public List<GoogleCalendarData> Calendars = new();
    public List<JsonObject> Contacts = new();
    public Dictionary<string, long> ContactSeq = new();
}

public class GoogleCalendarData
{
    public string Id;
    public string Summary;
    public string TimeZone;
    public string ColorId;
    public bool Primary;
    public Dictionary<string, JsonObject> Events = new();
    public Dictionary<string, long> EventSeq = new();
}

public static class GoogleAccounts
{
    public const string DefaultEmail = "test@gmail.test";
    public const string CalendarScope = "https://www.googleapis.com/auth/calendar";
    public const string ContactsScope = "https://www.googleapis.com/auth/contacts";

    /// <summary>Guards every Google user, calendar, event and contact.</summary>
    public static readonly object Lock = new();

    /// <summary>Tells tokens of this run from those of an earlier run of the server.</summary>
    public static readonly string Run = Json.NewId().Substring(0, 8);

    private static readonly Dictionary<string, GoogleUser> Users = new(StringComparer.OrdinalIgnoreCase);
    private static long _seq;

    public static long NextSeq() => ++_seq;
    public static long CurrentSeq => _seq;

    public static GoogleUser User(string email)
    {
        lock (Lock)
        {
            if (!Users.TryGetValue(email, out var user))
            {
                user = new GoogleUser { Id = "1" + (Users.Count + 1).ToString("D20", CultureInfo.InvariantCulture), Email = email };
                user.Calendars.Add(new GoogleCalendarData { Id = email, Summary = email, TimeZone = "Europe/Amsterdam", Primary = true });
                Users[email] = user;
            }
            return user;
        }
    }

    public static void Map(WebApplication app)
    {
        app.MapGet("/o/oauth2/auth", (HttpRequest request) =>
            OAuth.Authorize(request, "google", DefaultEmail, email => User(email).Id)).RequireHost("accounts.google.com");

        app.MapPost("/o/oauth2/token", (HttpRequest request) =>
            OAuth.Token(request, "google", "https://accounts.google.com")).RequireHost("accounts.google.com");

        app.MapGet("/oauth2/v1/userinfo", (HttpRequest request) =>
        {
            var grant = OAuth.Check(request, "google");
            if (grant == null)
            {
                return Error(401, "authError", "Request had invalid authentication credentials.");
            }
            var user = User(grant.Email);
            return Json.Answer(new JsonObject
            {
                ["id"] = user.Id,
                ["email"] = user.Email,
                ["verified_email"] = true,
                ["name"] = user.Email
            });
        }).RequireHost("www.googleapis.com");
    }

    /// <summary>Google's error body: {"error":{"errors":[{domain,reason,message}],"code","message"}}.</summary>
    public static IResult Error(int code, string reason, string message)
    {
        return Json.Answer(new JsonObject
        {
            ["error"] = new JsonObject
            {
                ["errors"] = new JsonArray(new JsonObject { ["domain"] = "global", ["reason"] = reason, ["message"] = message }),
                ["code"] = code,
                ["message"] = message
            }
        }, code);
    }

    /// <summary>The signed-in user of a Calendar/People call, or the error to answer.</summary>
    public static GoogleUser Caller(HttpRequest request, string scope, out IResult error)
    {
        var grant = OAuth.Check(request, "google");
        error = null;
        if (grant == null)
        {
            error = Error(401, "authError", "Request had invalid authentication credentials.");
            return null;
        }
        if (!OAuth.HasScope(grant, scope))
        {
            error = Error(403, "insufficientPermissions", "Request had insufficient authentication scopes.");
            return null;
        }
        return User(grant.Email);
    }
}
