// Stands in for the Exchange Online mailbox behind Microsoft Graph (MicrosoftGraph.cs) and Outlook
// REST v2 (OutlookRest.cs): users, calendars, events (series with their occurrences and exceptions),
// contacts and subscriptions, kept in memory in Graph's own form (camelCase), and the change
// tracking behind their delta/track-changes links. Each user starts with one calendar "Calendar".
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Stubs.Servers;

public class MsUser
{
    public string Id;
    public string Email;
    public string DisplayName;
    public List<MsCalendar> Calendars = new();
    public Dictionary<string, JsonObject> Contacts = new();
    public Dictionary<string, long> ContactSeq = new();
    public HashSet<string> DeletedContacts = new();
    public List<JsonObject> Subscriptions = new();
}

public class MsCalendar
{
    public string Id;
    public string Name;
    public Dictionary<string, JsonObject> Events = new();
    public Dictionary<string, long> Seq = new();
    public HashSet<string> Deleted = new();

    /// <summary>Per series: occurrence id -> its exception, or null for a deleted occurrence.</summary>
    public Dictionary<string, Dictionary<string, JsonObject>> Exceptions = new();
}

/// <summary>Where a delta link goes on: the calendar (null: contacts), window and change number.</summary>
public class MsDelta
{
    public string Email;
    public string CalendarId;
    public DateTime Start;
    public DateTime End;
    public long Seq;
}

public static class Mailbox
{
    public static readonly object Lock = new();
    private static readonly Dictionary<string, MsUser> Users = new(StringComparer.OrdinalIgnoreCase);
    private static readonly Dictionary<string, MsDelta> Deltas = new();
    private static readonly Dictionary<string, (List<JsonObject> Items, MsDelta Next)> Pending = new();
    private static long _seq;
    private const string LocalFormat = "yyyy-MM-dd'T'HH:mm:ss.fffffff";

    public static MsUser User(string email)
    {
        lock (Lock)
        {
            if (!Users.TryGetValue(email, out var user))
            {
                user = new MsUser { Id = Guid.NewGuid().ToString(), Email = email, DisplayName = email.Split('@')[0] };
                user.Calendars.Add(new MsCalendar { Id = NewId(), Name = "Calendar" });
                Users[email] = user;
            }
            return user;
        }
    }

    public static string NewId() => "AAMk" + Json.NewId();

    public static long Now => _seq;

    /// <summary>The grant's user when the Bearer token is valid and carries the scope (e.g. "Calendars.ReadWrite").</summary>
    public static MsUser Caller(HttpRequest request, string scope)
    {
        var grant = OAuth.Check(request, "microsoft");
        return grant != null && (scope == null || OAuth.HasScope(grant, scope)) ? User(grant.Email) : null;
    }

    /// <summary>Graph's names are camelCase; a client may send PascalCase, which Graph accepts too.</summary>
    public static JsonNode Camel(JsonNode node)
    {
        if (node is JsonObject obj)
        {
            var copy = new JsonObject();
            foreach (var (name, value) in obj)
            {
                var key = name.StartsWith('@') || name.Length == 0 ? name : char.ToLowerInvariant(name[0]) + name.Substring(1);
                copy[key] = Camel(value?.DeepClone());
            }
            return copy;
        }
        if (node is JsonArray array)
        {
            return new JsonArray(array.Select(item => Camel(item?.DeepClone())).ToArray());
        }
        return node;
    }

    // ---- times ----

    private static TimeZoneInfo Zone(string id)
    {
        if (string.IsNullOrEmpty(id) || id == "UTC")
        {
            return TimeZoneInfo.Utc;
        }
        // An unrecognized zone name falls back to UTC here, so times are read and written as UTC
        // without complaint, whereas Graph refuses an event whose timeZone it does not support
        // with an error.
        return TimeZoneInfo.TryFindSystemTimeZoneById(id, out var zone) ? zone : TimeZoneInfo.Utc;
    }

    /// <summary>The wall-clock time of a dateTimeTimeZone {dateTime,timeZone}.</summary>
    public static DateTime Local(JsonNode dateTimeTimeZone)
    {
        var text = Json.Str(dateTimeTimeZone, "dateTime");
        var value = DateTimeOffset.Parse(text, CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal);
        return Regex.IsMatch(text, "(Z|[+-]\\d\\d:\\d\\d)$")
            ? TimeZoneInfo.ConvertTime(value, Zone(Json.Str(dateTimeTimeZone, "timeZone"))).DateTime
            : value.DateTime;
    }

    private static DateTime ToUtc(DateTime local, string zone, bool allDay)
    {
        if (allDay)
        {
            return DateTime.SpecifyKind(local, DateTimeKind.Utc);
        }
        var tz = Zone(zone);
        var unspecified = DateTime.SpecifyKind(local, DateTimeKind.Unspecified);
        return TimeZoneInfo.ConvertTimeToUtc(tz.IsInvalidTime(unspecified) ? unspecified.AddHours(1) : unspecified, tz);
    }

    private static DateTime Utc(JsonNode dateTimeTimeZone, bool allDay) =>
        ToUtc(Local(dateTimeTimeZone), Json.Str(dateTimeTimeZone, "timeZone"), allDay);

    private static JsonObject DateTimeTimeZone(DateTime local, string zone) =>
        new() { ["dateTime"] = local.ToString(LocalFormat, CultureInfo.InvariantCulture), ["timeZone"] = zone ?? "UTC" };

    private static bool AllDay(JsonObject ev) => ev["isAllDay"]?.GetValue<bool>() == true;

    /// <summary>A copy to send: start and end of timed events in UTC, as Graph answers by default.</summary>
    public static JsonObject Output(JsonObject ev)
    {
        // Timed events always come back in UTC in this stub. Graph honors a Prefer:
        // outlook.timezone header by answering in that zone, but that header has no effect here.
        var copy = (JsonObject)ev.DeepClone();
        if (!AllDay(ev) && ev["start"] != null && ev["end"] != null)
        {
            copy["start"] = DateTimeTimeZone(Utc(ev["start"], false), "UTC");
            copy["end"] = DateTimeTimeZone(Utc(ev["end"], false), "UTC");
        }
        return copy;
    }

    // ---- events ----

    public static MsCalendar Calendar(MsUser user, string id) => user.Calendars.FirstOrDefault(c => c.Id == id);

    /// <summary>Marks a change of an event (or of a series through one of its occurrences).</summary>
    private static void Touch(MsCalendar calendar, JsonObject ev)
    {
        var seq = ++_seq;
        var id = Json.Str(ev, "id");
        ev["lastModifiedDateTime"] = Json.UtcStamp(DateTime.UtcNow);
        ev["changeKey"] = "CK" + seq.ToString(CultureInfo.InvariantCulture);
        ev["@odata.etag"] = "W/\"" + Json.Str(ev, "changeKey") + "\"";
        calendar.Events[id] = ev;
        calendar.Seq[id] = seq;
    }

    /// <summary>Creates an event; an invitation (test-only) keeps the organizer it is given.</summary>
    public static JsonObject Create(MsUser user, MsCalendar calendar, JsonObject body, bool invitation, out string error)
    {
        var ev = (JsonObject)Camel(body);
        error = null;
        if (ev["start"]?["dateTime"] == null || ev["end"]?["dateTime"] == null)
        {
            error = "The event needs start and end.";
            return null;
        }
        var id = NewId();
        var now = Json.UtcStamp(DateTime.UtcNow);
        var me = new JsonObject { ["emailAddress"] = new JsonObject { ["name"] = user.DisplayName, ["address"] = user.Email } };
        ev["id"] = id;
        ev["createdDateTime"] = now;
        ev["iCalUId"] = "040000008200E00074C5B7101A82E008" + Json.NewId().ToUpperInvariant();
        ev["webLink"] = "https://outlook.office.com/calendar/item/" + id;
        ev["isAllDay"] ??= false;
        ev["isCancelled"] ??= false;
        ev["isReminderOn"] ??= true;
        ev["reminderMinutesBeforeStart"] ??= 15;
        ev["showAs"] ??= "busy";
        ev["importance"] ??= "normal";
        ev["categories"] ??= new JsonArray();
        ev["attendees"] ??= new JsonArray();
        ev["location"] ??= new JsonObject { ["displayName"] = "" };
        ev["body"] ??= new JsonObject { ["contentType"] = "text", ["content"] = "" };
        ev["responseRequested"] ??= true;
        if (invitation)
        {
            ev["isOrganizer"] = false;
            ev["responseStatus"] = new JsonObject { ["response"] = "notResponded", ["time"] = "0001-01-01T00:00:00Z" };
            var attendees = (JsonArray)ev["attendees"];
            if (!attendees.Any(a => string.Equals(Json.Str(a?["emailAddress"], "address"), user.Email, StringComparison.OrdinalIgnoreCase)))
            {
                attendees.Add(new JsonObject { ["type"] = "required", ["status"] = new JsonObject { ["response"] = "none", ["time"] = "0001-01-01T00:00:00Z" }, ["emailAddress"] = me["emailAddress"].DeepClone() });
            }
        }
        else
        {
            ev["isOrganizer"] = true;
            ev["organizer"] = me;
            ev["responseStatus"] = new JsonObject { ["response"] = "organizer", ["time"] = now };
        }
        Fix(ev);
        Touch(calendar, ev);
        return ev;
    }

    /// <summary>Keeps the derived fields (type, time zones, body preview) in line with the rest.</summary>
    private static void Fix(JsonObject ev)
    {
        if (ev["seriesMasterId"] == null)
        {
            ev["type"] = ev["recurrence"] == null ? "singleInstance" : "seriesMaster";
        }
        foreach (var (name, zoneName) in new[] { ("start", "originalStartTimeZone"), ("end", "originalEndTimeZone") })
        {
            if (ev[name] is JsonObject dateTime && dateTime["dateTime"] != null)
            {
                var zone = Json.Str(dateTime, "timeZone") ?? "UTC";
                ev[name] = DateTimeTimeZone(Local(dateTime), zone);
                ev[zoneName] = zone;
            }
        }
        var content = Json.Str(ev["body"], "content") ?? "";
        var text = Regex.Replace(content, "<[^>]*>", "").Trim();
        ev["bodyPreview"] = text.Length > 255 ? text.Substring(0, 255) : text;
    }

    /// <summary>
    /// A stored event, or an occurrence of a stored series by its id "{seriesId}_{yyyyMMddTHHmmss}"
    /// (its local original start): the exception when it was changed, null when it was deleted.
    /// </summary>
    public static JsonObject Find(MsUser user, string id, out MsCalendar calendar, out JsonObject series)
    {
        series = null;
        foreach (var c in user.Calendars)
        {
            calendar = c;
            if (c.Events.TryGetValue(id, out var ev))
            {
                return c.Deleted.Contains(id) ? null : ev;
            }
            // Occurrence ids are matched by splitting at the last underscore, so only ids of the
            // form Occurrence builds resolve to an occurrence; Graph's occurrence ids are opaque
            // strings with no such structure.
            var cut = id.LastIndexOf('_');
            if (cut < 0 || !c.Events.TryGetValue(id.Substring(0, cut), out series) || c.Deleted.Contains(Json.Str(series, "id")) || series["recurrence"] == null)
            {
                series = null;
                continue;
            }
            if (c.Exceptions.TryGetValue(Json.Str(series, "id"), out var exceptions) && exceptions.TryGetValue(id, out var exception))
            {
                return exception;
            }
            if (!DateTime.TryParseExact(id.Substring(cut + 1), "yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture, DateTimeStyles.None, out var start))
            {
                return null;
            }
            var seriesStart = Local(series["start"]);
            return MicrosoftRecurrence.Starts(series["recurrence"], seriesStart, start).Contains(start) ? Occurrence(series, start) : null;
        }
        calendar = null;
        return null;
    }

    private static JsonObject Occurrence(JsonObject series, DateTime start)
    {
        var duration = Local(series["end"]) - Local(series["start"]);
        var occurrence = (JsonObject)series.DeepClone();
        occurrence.Remove("recurrence");
        occurrence.Remove("@odata.etag");
        occurrence["id"] = Json.Str(series, "id") + "_" + start.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
        occurrence["type"] = "occurrence";
        occurrence["seriesMasterId"] = Json.Str(series, "id");
        occurrence["start"] = DateTimeTimeZone(start, Json.Str(series["start"], "timeZone"));
        occurrence["end"] = DateTimeTimeZone(start + duration, Json.Str(series["end"], "timeZone"));
        occurrence["originalStart"] = ToUtc(start, Json.Str(series["start"], "timeZone"), AllDay(series)).ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
        return occurrence;
    }

    /// <summary>Applies a PATCH; an occurrence becomes an exception of its series.</summary>
    public static JsonObject Patch(MsCalendar calendar, JsonObject ev, JsonObject series, JsonObject patch)
    {
        foreach (var (name, value) in ((JsonObject)Camel(patch)).ToList())
        {
            if (name is "id" or "type" or "seriesMasterId" or "originalStart" or "createdDateTime" or "iCalUId" or "organizer" or "isOrganizer" || name.StartsWith('@'))
            {
                continue;
            }
            ev[name] = value?.DeepClone();
        }
        if (series == null)
        {
            Fix(ev);
            if (ev["recurrence"] == null)
            {
                calendar.Exceptions.Remove(Json.Str(ev, "id"));
            }
            Touch(calendar, ev);
            return ev;
        }
        ev["type"] = "exception";
        Fix(ev);
        ev["lastModifiedDateTime"] = Json.UtcStamp(DateTime.UtcNow);
        SetException(calendar, series, Json.Str(ev, "id"), ev);
        return ev;
    }

    public static void Delete(MsCalendar calendar, JsonObject ev, JsonObject series)
    {
        if (series == null)
        {
            calendar.Deleted.Add(Json.Str(ev, "id"));
            calendar.Exceptions.Remove(Json.Str(ev, "id"));
            Touch(calendar, ev);
        }
        else
        {
            SetException(calendar, series, Json.Str(ev, "id"), null);
        }
    }

    private static void SetException(MsCalendar calendar, JsonObject series, string occurrenceId, JsonObject exception)
    {
        var seriesId = Json.Str(series, "id");
        if (!calendar.Exceptions.TryGetValue(seriesId, out var exceptions))
        {
            calendar.Exceptions[seriesId] = exceptions = new Dictionary<string, JsonObject>();
        }
        exceptions[occurrenceId] = exception;
        Touch(calendar, series);
    }

    /// <summary>
    /// An invitee's answer (accept, tentativelyAccept, decline); a declined meeting leaves the
    /// calendar. Returns the refusal message, or null.
    /// </summary>
    public static string Respond(MsCalendar calendar, JsonObject ev, JsonObject series, string action)
    {
        var response = action.ToLowerInvariant() switch
        {
            "accept" => "accepted",
            "tentativelyaccept" => "tentativelyAccepted",
            "decline" => "declined",
            _ => null
        };
        if (response == null)
        {
            return "Unknown action " + action + ".";
        }
        if (ev["isOrganizer"]?.GetValue<bool>() == true)
        {
            return "Your request can't be completed. You can't respond to a meeting you organized.";
        }
        if (ev["isCancelled"]?.GetValue<bool>() == true)
        {
            return "Your request can't be completed. You can't respond to a meeting that's been canceled.";
        }
        if (response == "declined")
        {
            Delete(calendar, ev, series);
            return null;
        }
        Patch(calendar, ev, series, new JsonObject { ["responseStatus"] = new JsonObject { ["response"] = response, ["time"] = Json.UtcStamp(DateTime.UtcNow) } });
        return null;
    }

    /// <summary>The occurrences and exceptions of a series that overlap [start, end) (UTC).</summary>
    private static IEnumerable<JsonObject> Instances(MsCalendar calendar, JsonObject series, DateTime start, DateTime end)
    {
        var seriesId = Json.Str(series, "id");
        calendar.Exceptions.TryGetValue(seriesId, out var exceptions);
        var until = TimeZoneInfo.ConvertTimeFromUtc(end, Zone(Json.Str(series["start"], "timeZone"))).AddDays(1);
        foreach (var occurrenceStart in MicrosoftRecurrence.Starts(series["recurrence"], Local(series["start"]), until))
        {
            var id = seriesId + "_" + occurrenceStart.ToString("yyyyMMdd'T'HHmmss", CultureInfo.InvariantCulture);
            JsonObject instance = null;
            if (exceptions != null && exceptions.TryGetValue(id, out instance) && instance == null)
            {
                continue;
            }
            instance ??= Occurrence(series, occurrenceStart);
            if (Overlaps(instance, start, end))
            {
                yield return instance;
            }
        }
    }

    private static bool Overlaps(JsonObject ev, DateTime start, DateTime end) =>
        Utc(ev["start"], AllDay(ev)) < end && Utc(ev["end"], AllDay(ev)) > start;

    /// <summary>
    /// The calendar view of [start, end) (full) or what changed in it after change number since
    /// (delta): events in Graph's form, a series with all its instances, and {"id","@removed"} for
    /// what was deleted or left the window.
    /// </summary>
    public static List<JsonObject> Changes(MsCalendar calendar, DateTime start, DateTime end, long since, bool full)
    {
        var items = new List<JsonObject>();
        foreach (var (id, _) in calendar.Seq.Where(p => p.Value > since).OrderBy(p => p.Value).ToList())
        {
            var ev = calendar.Events[id];
            var shown = new List<JsonObject>();
            if (!calendar.Deleted.Contains(id))
            {
                if (ev["recurrence"] != null)
                {
                    var instances = Instances(calendar, ev, start, end).ToList();
                    if (instances.Count > 0)
                    {
                        shown.Add(ev);
                        shown.AddRange(instances);
                    }
                }
                else if (Overlaps(ev, start, end))
                {
                    shown.Add(ev);
                }
            }
            if (shown.Count > 0)
            {
                items.AddRange(shown.Select(Output));
            }
            else if (!full)
            {
                items.Add(Removed(id));
            }
        }
        return items;
    }

    private static JsonObject Removed(string id) => new() { ["id"] = id, ["@removed"] = new JsonObject { ["reason"] = "deleted" } };

    // ---- contacts ----

    public static JsonObject SaveContact(MsUser user, string id, JsonObject body)
    {
        var contact = id != null && user.Contacts.TryGetValue(id, out var existing) ? existing : new JsonObject { ["id"] = NewId(), ["createdDateTime"] = Json.UtcStamp(DateTime.UtcNow) };
        foreach (var (name, value) in ((JsonObject)Camel(body)).ToList())
        {
            if (name is not ("id" or "createdDateTime") && !name.StartsWith('@'))
            {
                contact[name] = value?.DeepClone();
            }
        }
        if (contact["displayName"] == null)
        {
            contact["displayName"] = string.Join(" ", new[] { Json.Str(contact, "givenName"), Json.Str(contact, "surname") }.Where(s => !string.IsNullOrEmpty(s)));
        }
        contact["emailAddresses"] ??= new JsonArray();
        TouchContact(user, contact);
        return contact;
    }

    public static void TouchContact(MsUser user, JsonObject contact)
    {
        var seq = ++_seq;
        var id = Json.Str(contact, "id");
        contact["lastModifiedDateTime"] = Json.UtcStamp(DateTime.UtcNow);
        contact["changeKey"] = "CK" + seq.ToString(CultureInfo.InvariantCulture);
        user.Contacts[id] = contact;
        user.ContactSeq[id] = seq;
    }

    public static List<JsonObject> ContactChanges(MsUser user, long since, bool full)
    {
        return user.ContactSeq.Where(p => p.Value > since).OrderBy(p => p.Value)
            .Where(p => !full || !user.DeletedContacts.Contains(p.Key))
            .Select(p => user.DeletedContacts.Contains(p.Key) ? Removed(p.Key) : (JsonObject)user.Contacts[p.Key].DeepClone())
            .ToList();
    }

    // ---- paging and delta links ----

    /// <summary>Starts a paged answer: the first page, and the token of the rest (skip) or of the next round (delta).</summary>
    public static List<JsonObject> FirstPage(List<JsonObject> items, MsDelta next, int pageSize, out string skipToken, out string deltaToken)
    {
        var key = Json.NewId();
        Pending[key] = (items, next);
        return NextPage(key, pageSize, out skipToken, out deltaToken);
    }

    /// <summary>The next page of a paged answer; null when the skip token is unknown.</summary>
    public static List<JsonObject> NextPage(string key, int pageSize, out string skipToken, out string deltaToken)
    {
        skipToken = deltaToken = null;
        if (key == null || !Pending.Remove(key, out var pending))
        {
            return null;
        }
        var page = pending.Items.Take(pageSize).ToList();
        if (pending.Items.Count > page.Count)
        {
            skipToken = Json.NewId();
            Pending[skipToken] = (pending.Items.Skip(page.Count).ToList(), pending.Next);
        }
        else
        {
            deltaToken = Json.NewId();
            Deltas[deltaToken] = pending.Next;
        }
        return page;
    }

    /// <summary>
    /// One page of a calendar view delta (calendarId set) or of the contacts delta (calendarId null):
    /// continues a skip token, goes on from a delta token, or starts a full round. status is 200,
    /// 400 (no window), 404 (no such calendar) or 410 (unknown token: a full round is needed).
    /// </summary>
    public static List<JsonObject> DeltaPage(HttpRequest request, MsUser user, string calendarId, string skipToken, string deltaToken,
        out string nextSkip, out string nextDelta, out int status)
    {
        nextSkip = nextDelta = null;
        status = 200;
        var size = PageSize(request);
        if (skipToken != null)
        {
            var next = NextPage(skipToken, size, out nextSkip, out nextDelta);
            status = next == null ? 410 : 200;
            return next;
        }
        MsDelta from;
        var full = deltaToken == null;
        if (!full)
        {
            from = Delta(deltaToken, user);
        }
        else if (calendarId != null)
        {
            var start = QueryTime(request, "startDateTime");
            var end = QueryTime(request, "endDateTime");
            if (start == null || end == null)
            {
                status = 400;
                return null;
            }
            from = new MsDelta { Email = user.Email, CalendarId = calendarId, Start = start.Value, End = end.Value };
        }
        else
        {
            from = new MsDelta { Email = user.Email };
        }
        if (from == null || from.CalendarId != calendarId)
        {
            status = 410;
            return null;
        }
        var calendar = calendarId == null ? null : Calendar(user, calendarId);
        if (calendarId != null && calendar == null)
        {
            status = 404;
            return null;
        }
        var items = calendar != null ? Changes(calendar, from.Start, from.End, from.Seq, full) : ContactChanges(user, from.Seq, full);
        var following = new MsDelta { Email = user.Email, CalendarId = calendarId, Start = from.Start, End = from.End, Seq = _seq };
        return FirstPage(items, following, size, out nextSkip, out nextDelta);
    }

    /// <summary>The state behind a delta token of this user; null when unknown (answer 410).</summary>
    public static MsDelta Delta(string token, MsUser user)
    {
        // Delta tokens stay in memory for the life of the process and never expire here, while
        // Graph can lose a delta token's state and answer 410 for it; only an unknown token or one
        // minted for another user gives null.
        return token != null && Deltas.TryGetValue(token, out var delta) && delta.Email == user.Email ? delta : null;
    }

    /// <summary>odata.maxpagesize of the Prefer header.</summary>
    public static int PageSize(HttpRequest request)
    {
        var match = Regex.Match(request.Headers["Prefer"].ToString(), "odata\\.maxpagesize=(\\d+)");
        return match.Success ? Math.Max(1, int.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture)) : 100;
    }

    /// <summary>Parses startDateTime/endDateTime of a calendar view (a '+' may arrive as a space).</summary>
    public static DateTime? QueryTime(HttpRequest request, string name)
    {
        string text = request.Query[name];
        return DateTimeOffset.TryParse(text?.Replace(' ', '+'), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value)
            ? value.UtcDateTime
            : null;
    }
}
