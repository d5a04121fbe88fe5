// Stands in for the Google Calendar API v3 (https://www.googleapis.com/calendar/v3) as XCalendarApp.GoogleProvider GoogleApi
// calls it: calendarList, events list (timeMin, syncToken, pageToken, showDeleted, timeZone=UTC),
// get, instances, insert (and import, which keeps organizer and iCalUID: a test's way to put an
// invitation in a calendar), patch, delete, events/watch and channels/stop. Also calendars insert
// and delete, so a test can add a secondary calendar. Events are what clients created, kept in
// memory; a change to one occurrence of a series is kept as an exception event with id
// "{seriesId}_{originalStart}" as Google does.
using System.Globalization;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;

namespace Stubs.Servers;

/// <summary>
/// Serves Calendar v3 routes from the in-memory users held by GoogleAccounts. Each route finds the
/// caller and calendar through Find or Caller, then works under GoogleAccounts.Lock. Every change
/// goes through Save, which stamps the event with the next global change number, and List builds
/// its sync and page tokens from those numbers.
/// </summary>
public static class GoogleCalendar
{
    private class Channel
    {
        public string Id;
        public string ResourceId;
        public string CalendarId;
        public string Address;
        public DateTime Expires;
    }

    /// <summary>
    /// Channels are stored only to answer watch and stop, and nothing in this class posts to their
    /// Address. Google, by contrast, sends a sync message when a channel is created and a
    /// notification on each change.
    /// </summary>
    private static readonly List<Channel> Channels = new();

    public static void Map(WebApplication app)
    {
        var api = app.MapGroup("/calendar/v3").RequireHost("www.googleapis.com");

        api.MapGet("/users/me/calendarList", (HttpRequest request) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.CalendarScope, out var error);
            if (user == null) return error;
            lock (GoogleAccounts.Lock)
            {
                // Every calendar here gets the same fixed default reminder (popup, 10 minutes),
                // whereas Google keeps default reminders per calendar as the user set them.
                var items = new JsonArray(user.Calendars.Select(c => GoogleCalendar.WithoutNulls(new JsonObject
                {
                    ["kind"] = "calendar#calendarListEntry",
                    ["etag"] = "\"" + c.Id.GetHashCode().ToString("x", CultureInfo.InvariantCulture) + "\"",
                    ["id"] = c.Id,
                    ["summary"] = c.Summary,
                    ["timeZone"] = c.TimeZone,
                    ["colorId"] = c.ColorId,
                    ["selected"] = true,
                    ["accessRole"] = "owner",
                    ["defaultReminders"] = new JsonArray(new JsonObject { ["method"] = "popup", ["minutes"] = 10 }),
                    ["primary"] = c.Primary
                })).ToArray());
                return Json.Answer(new JsonObject { ["kind"] = "calendar#calendarList", ["items"] = items });
            }
        });

        api.MapPost("/calendars", async (HttpRequest request) =>
        {
            var user = GoogleAccounts.Caller(request, GoogleAccounts.CalendarScope, out var error);
            if (user == null) return error;
            var body = await Json.Body(request);
            if (string.IsNullOrEmpty(Json.Str(body, "summary")))
            {
                return GoogleAccounts.Error(400, "required", "Missing title.");
            }
            lock (GoogleAccounts.Lock)
            {
                var calendar = new GoogleCalendarData
                {
                    Id = Json.NewId() + "@group.calendar.google.com",
                    Summary = Json.Str(body, "summary"),
                    TimeZone = Json.Str(body, "timeZone") ?? user.Calendars[0].TimeZone,
                    ColorId = Json.Str(body, "colorId")
                };
                user.Calendars.Add(calendar);
                return Json.Answer(new JsonObject { ["kind"] = "calendar#calendar", ["id"] = calendar.Id, ["summary"] = calendar.Summary, ["timeZone"] = calendar.TimeZone });
            }
        });

        api.MapDelete("/calendars/{calendarId}", (HttpRequest request, string calendarId) =>
        {
            var calendar = Find(request, calendarId, out var user, out var error);
            if (calendar == null) return error;
            if (calendar.Primary)
            {
                return GoogleAccounts.Error(400, "cannotDeletePrimaryCalendar", "The primary calendar cannot be deleted.");
            }
            lock (GoogleAccounts.Lock)
            {
                user.Calendars.Remove(calendar);
            }
            return Results.NoContent();
        });

        api.MapGet("/calendars/{calendarId}/events", (HttpRequest request, string calendarId) =>
        {
            var calendar = Find(request, calendarId, out _, out var error);
            if (calendar == null) return error;
            return List(request, calendar);
        });

        api.MapPost("/calendars/{calendarId}/events", async (HttpRequest request, string calendarId) =>
            await Insert(request, calendarId, false));

        api.MapPost("/calendars/{calendarId}/events/import", async (HttpRequest request, string calendarId) =>
            await Insert(request, calendarId, true));

        api.MapGet("/calendars/{calendarId}/events/{eventId}", (HttpRequest request, string calendarId, string eventId) =>
        {
            var calendar = Find(request, calendarId, out _, out var error);
            if (calendar == null) return error;
            lock (GoogleAccounts.Lock)
            {
                var ev = Get(calendar, eventId);
                return ev == null ? NotFound() : Json.Answer(Output(ev, request));
            }
        });

        api.MapGet("/calendars/{calendarId}/events/{eventId}/instances", (HttpRequest request, string calendarId, string eventId) =>
        {
            var calendar = Find(request, calendarId, out _, out var error);
            if (calendar == null) return error;
            lock (GoogleAccounts.Lock)
            {
                if (!calendar.Events.TryGetValue(eventId, out var series) || series["recurrence"] == null)
                {
                    return NotFound();
                }
                var items = new JsonArray();
                string originalStart = request.Query["originalStart"];
                if (!string.IsNullOrEmpty(originalStart))
                {
                    var instance = Get(calendar, InstanceId(eventId, originalStart));
                    if (instance != null && (Json.Str(instance, "status") != "cancelled" || request.Query["showDeleted"] == "true"))
                    {
                        items.Add(Output(instance, request));
                    }
                }
                else
                {
                    // Without originalStart only the stored exceptions in [timeMin, timeMax) are listed.
                    var min = Time(JsonValue.Create((string)request.Query["timeMin"]), null);
                    var max = Time(JsonValue.Create((string)request.Query["timeMax"]), null);
                    foreach (var ev in calendar.Events.Values.Where(e => Json.Str(e, "recurringEventId") == eventId && Json.Str(e, "status") != "cancelled"))
                    {
                        var start = Time(ev["originalStartTime"], calendar.TimeZone);
                        if ((min == null || start >= min) && (max == null || start < max))
                        {
                            items.Add(Output(ev, request));
                        }
                    }
                }
                return Json.Answer(new JsonObject { ["kind"] = "calendar#events", ["items"] = items });
            }
        });

        api.MapPatch("/calendars/{calendarId}/events/{eventId}", async (HttpRequest request, string calendarId, string eventId) =>
        {
            var calendar = Find(request, calendarId, out var user, out var error);
            if (calendar == null) return error;
            var patch = await Json.Body(request);
            if (patch == null)
            {
                return GoogleAccounts.Error(400, "parseError", "Parse Error");
            }
            lock (GoogleAccounts.Lock)
            {
                var ev = Get(calendar, eventId);
                if (ev == null)
                {
                    return NotFound();
                }
                var isOrganizer = ev["organizer"]?["self"]?.GetValue<bool>() == true;
                foreach (var (name, value) in patch.ToList())
                {
                    if (name is "id" or "kind" or "etag" or "iCalUID" or "recurringEventId" or "originalStartTime" or "created" or "updated" or "organizer" or "creator")
                    {
                        continue;
                    }
                    if (name == "attendees" && !isOrganizer)
                    {
                        // An invitee can only change the own response.
                        foreach (var mine in (value as JsonArray ?? new JsonArray()).OfType<JsonObject>())
                        {
                            var attendee = (ev["attendees"] as JsonArray)?.OfType<JsonObject>()
                                .FirstOrDefault(a => string.Equals(Json.Str(a, "email"), Json.Str(mine, "email"), StringComparison.OrdinalIgnoreCase));
                            if (attendee != null && mine["responseStatus"] != null)
                            {
                                attendee["responseStatus"] = Json.Str(mine, "responseStatus");
                            }
                        }
                        continue;
                    }
                    if (value == null)
                    {
                        ev.Remove(name);
                    }
                    else
                    {
                        ev[name] = WithoutNulls(value.DeepClone());
                    }
                }
                if (patch["attendees"] != null && isOrganizer)
                {
                    MarkSelf(ev, user);
                }
                Save(calendar, ev);
                return Json.Answer(Output(ev, request));
            }
        });

        api.MapDelete("/calendars/{calendarId}/events/{eventId}", (HttpRequest request, string calendarId, string eventId) =>
        {
            var calendar = Find(request, calendarId, out _, out var error);
            if (calendar == null) return error;
            lock (GoogleAccounts.Lock)
            {
                var ev = Get(calendar, eventId);
                if (ev == null)
                {
                    return NotFound();
                }
                if (Json.Str(ev, "status") == "cancelled")
                {
                    return GoogleAccounts.Error(410, "deleted", "Resource has been deleted");
                }
                ev["status"] = "cancelled";
                Save(calendar, ev);
                if (ev["recurrence"] != null)
                {
                    foreach (var exception in calendar.Events.Values.Where(e => Json.Str(e, "recurringEventId") == eventId && Json.Str(e, "status") != "cancelled").ToList())
                    {
                        exception["status"] = "cancelled";
                        Save(calendar, exception);
                    }
                }
                return Results.NoContent();
            }
        });

        api.MapPost("/calendars/{calendarId}/events/watch", async (HttpRequest request, string calendarId) =>
        {
            var calendar = Find(request, calendarId, out _, out var error);
            if (calendar == null) return error;
            var watch = await Json.Body(request);
            var id = Json.Str(watch, "id");
            var type = Json.Str(watch, "type");
            var address = Json.Str(watch, "address");
            if (string.IsNullOrEmpty(id) || string.IsNullOrEmpty(address) || (type != "web_hook" && type != "webhook"))
            {
                return GoogleAccounts.Error(400, "invalid", "A channel needs id, type web_hook and address.");
            }
            if (!address.StartsWith("https://", StringComparison.Ordinal))
            {
                return GoogleAccounts.Error(400, "push.webhookUrlNotHttps", "WebHook callback must be HTTPS: " + address);
            }
            lock (Channels)
            {
                Channels.RemoveAll(c => c.Expires < DateTime.UtcNow);
                if (Channels.Any(c => c.Id == id))
                {
                    return GoogleAccounts.Error(400, "channelIdNotUnique", "Channel id " + id + " not unique");
                }
                var ttl = long.TryParse(Json.Str(watch["params"], "ttl"), out var seconds) ? seconds : 604800;
                var channel = new Channel { Id = id, ResourceId = Json.NewId(), CalendarId = calendar.Id, Address = address, Expires = DateTime.UtcNow.AddSeconds(ttl) };
                Channels.Add(channel);
                return Json.Answer(WithoutNulls(new JsonObject
                {
                    ["kind"] = "api#channel",
                    ["id"] = channel.Id,
                    ["resourceId"] = channel.ResourceId,
                    ["resourceUri"] = $"https://www.googleapis.com/calendar/v3/calendars/{Uri.EscapeDataString(calendar.Id)}/events?alt=json",
                    ["token"] = Json.Str(watch, "token"),
                    ["expiration"] = new DateTimeOffset(channel.Expires).ToUnixTimeMilliseconds().ToString(CultureInfo.InvariantCulture)
                }));
            }
        });

        api.MapPost("/channels/stop", async (HttpRequest request) =>
        {
            if (GoogleAccounts.Caller(request, GoogleAccounts.CalendarScope, out var error) == null) return error;
            var stop = await Json.Body(request);
            lock (Channels)
            {
                var removed = Channels.RemoveAll(c => c.Id == Json.Str(stop, "id") && c.ResourceId == Json.Str(stop, "resourceId"));
                return removed > 0
                    ? Results.NoContent()
                    : GoogleAccounts.Error(404, "notFound", $"Channel '{Json.Str(stop, "id")}' not found");
            }
        });
    }

    private static GoogleCalendarData Find(HttpRequest request, string calendarId, out GoogleUser user, out IResult error)
    {
        user = GoogleAccounts.Caller(request, GoogleAccounts.CalendarScope, out error);
        if (user == null)
        {
            return null;
        }
        lock (GoogleAccounts.Lock)
        {
            var id = calendarId == "primary" ? user.Email : calendarId;
            var calendar = user.Calendars.FirstOrDefault(c => c.Id == id);
            if (calendar == null)
            {
                error = NotFound();
            }
            return calendar;
        }
    }

    private static IResult NotFound() => GoogleAccounts.Error(404, "notFound", "Not Found");

    private static async Task<IResult> Insert(HttpRequest request, string calendarId, bool import)
    {
        var calendar = Find(request, calendarId, out var user, out var error);
        if (calendar == null) return error;
        var ev = await Json.Body(request);
        if (ev == null)
        {
            return GoogleAccounts.Error(400, "parseError", "Parse Error");
        }
        if (ev["start"] == null || ev["end"] == null)
        {
            return GoogleAccounts.Error(400, "required", ev["start"] == null ? "Missing start time." : "Missing end time.");
        }
        ev = (JsonObject)WithoutNulls(ev);
        lock (GoogleAccounts.Lock)
        {
            var id = Json.Str(ev, "id");
            if (id == null)
            {
                id = Json.NewId();
            }
            else if (!Regex.IsMatch(id, "^[a-v0-9]{5,1024}$"))
            {
                return GoogleAccounts.Error(400, "invalid", "Invalid resource id value.");
            }
            else if (calendar.Events.ContainsKey(id))
            {
                return GoogleAccounts.Error(409, "duplicate", "The requested identifier already exists.");
            }
            var me = new JsonObject { ["email"] = calendar.Id, ["self"] = true };
            if (!calendar.Primary)
            {
                me["displayName"] = calendar.Summary;
            }
            ev["kind"] = "calendar#event";
            ev["id"] = id;
            ev["status"] = Json.Str(ev, "status") ?? "confirmed";
            ev["created"] = Json.UtcStamp(DateTime.UtcNow);
            ev["htmlLink"] = "https://calendar.google.com/calendar/event?eid=" + id;
            ev["eventType"] = Json.Str(ev, "eventType") ?? "default";
            ev["sequence"] = 0;
            ev["reminders"] ??= new JsonObject { ["useDefault"] = true };
            ev["creator"] = me.DeepClone();
            if (!import || ev["organizer"] == null)
            {
                ev["organizer"] = me;
                ev["iCalUID"] = id + "@google.com";
            }
            else
            {
                ev["organizer"]["self"] = string.Equals(Json.Str(ev["organizer"], "email"), calendar.Id, StringComparison.OrdinalIgnoreCase);
                // Google's import requires an iCalUID, but here a missing one is filled in from
                // the id.
                ev["iCalUID"] ??= id + "@google.com";
            }
            MarkSelf(ev, user);
            Save(calendar, ev);
            return Json.Answer(Output(ev, request));
        }
    }

    private static void MarkSelf(JsonObject ev, GoogleUser user)
    {
        foreach (var attendee in (ev["attendees"] as JsonArray ?? new JsonArray()).OfType<JsonObject>())
        {
            if (string.Equals(Json.Str(attendee, "email"), user.Email, StringComparison.OrdinalIgnoreCase))
            {
                attendee["self"] = true;
            }
            attendee["responseStatus"] ??= "needsAction";
        }
    }

    /// <summary>Stores a change: new updated time, etag and change number.</summary>
    private static void Save(GoogleCalendarData calendar, JsonObject ev)
    {
        var seq = GoogleAccounts.NextSeq();
        ev["updated"] = Json.UtcStamp(DateTime.UtcNow);
        ev["etag"] = "\"" + seq.ToString(CultureInfo.InvariantCulture) + "\"";
        calendar.Events[Json.Str(ev, "id")] = ev;
        calendar.EventSeq[Json.Str(ev, "id")] = seq;
    }

    /// <summary>
    /// A stored event, or an occurrence of a stored series by its instance id
    /// "{seriesId}_{yyyyMMddTHHmmssZ}" (all-day "{seriesId}_{yyyyMMdd}"), which becomes a stored
    /// exception event when it is changed.
    /// </summary>
    private static JsonObject Get(GoogleCalendarData calendar, string eventId)
    {
        if (calendar.Events.TryGetValue(eventId, out var ev))
        {
            return ev;
        }
        // The stamp is checked only against the series start, never against the recurrence rule or
        // its end, so any later well-formed stamp yields an occurrence. Google answers only for
        // times that are actual occurrences.
        var cut = eventId.LastIndexOf('_');
        if (cut < 0 || !calendar.Events.TryGetValue(eventId.Substring(0, cut), out var series) || series["recurrence"] == null)
        {
            return null;
        }
        var stamp = eventId.Substring(cut + 1);
        var allDay = series["start"]?["date"] != null;
        if (!DateTime.TryParseExact(stamp, allDay ? "yyyyMMdd" : "yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal, out var originalStart))
        {
            return null;
        }
        var seriesStart = Time(series["start"], calendar.TimeZone).Value;
        var seriesEnd = Time(series["end"], calendar.TimeZone).Value;
        if (originalStart < seriesStart)
        {
            return null;
        }
        var instance = (JsonObject)series.DeepClone();
        instance.Remove("recurrence");
        instance["id"] = eventId;
        instance["recurringEventId"] = Json.Str(series, "id");
        var tz = Json.Str(series["start"], "timeZone");
        if (allDay)
        {
            var days = (seriesEnd - seriesStart).Days;
            instance["originalStartTime"] = new JsonObject { ["date"] = originalStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
            instance["start"] = new JsonObject { ["date"] = originalStart.ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
            instance["end"] = new JsonObject { ["date"] = originalStart.AddDays(days).ToString("yyyy-MM-dd", CultureInfo.InvariantCulture) };
        }
        else
        {
            instance["originalStartTime"] = DateTimeNode(originalStart, tz);
            instance["start"] = DateTimeNode(originalStart, tz);
            instance["end"] = DateTimeNode(originalStart + (seriesEnd - seriesStart), Json.Str(series["end"], "timeZone"));
        }
        return instance;
    }

    private static string InstanceId(string seriesId, string originalStart)
    {
        var utc = Time(JsonValue.Create(originalStart), null) ?? DateTime.MinValue;
        return seriesId + "_" + utc.ToString(originalStart.Length == 10 ? "yyyyMMdd" : "yyyyMMdd'T'HHmmss'Z'", CultureInfo.InvariantCulture);
    }

    private static JsonObject DateTimeNode(DateTime utc, string timeZone)
    {
        var node = new JsonObject { ["dateTime"] = utc.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture) };
        if (timeZone != null)
        {
            node["timeZone"] = timeZone;
        }
        return node;
    }

    private static IResult List(HttpRequest request, GoogleCalendarData calendar)
    {
        // Only maxResults, showDeleted, syncToken, pageToken and timeMin are read here, plus
        // timeZone in Output. Google also honours timeMax, singleEvents, orderBy and q, which this
        // stub ignores, so recurring events come back as unexpanded series.
        var maxResults = Math.Clamp(int.TryParse(request.Query["maxResults"], out var max) ? max : 250, 1, 2500);
        var showDeleted = request.Query["showDeleted"] == "true";
        string syncToken = request.Query["syncToken"];
        string pageToken = request.Query["pageToken"];
        var timeMin = Time(JsonValue.Create((string)request.Query["timeMin"]), null);
        lock (GoogleAccounts.Lock)
        {
            long since = 0;
            if (!string.IsNullOrEmpty(syncToken) && !ParseToken(syncToken, out since))
            {
                return GoogleAccounts.Error(410, "fullSyncRequired", "Sync token is no longer valid, a full sync is required.");
            }
            long snapshot = GoogleAccounts.CurrentSeq, after = since;
            if (!string.IsNullOrEmpty(pageToken))
            {
                var parts = pageToken.Split('.');
                if (parts.Length != 3 || parts[0] != GoogleAccounts.Run || !long.TryParse(parts[1], out snapshot) || !long.TryParse(parts[2], out after))
                {
                    return GoogleAccounts.Error(400, "invalid", "Invalid page token value.");
                }
            }
            var changed = calendar.EventSeq.Where(p => p.Value > after && p.Value <= snapshot && calendar.Events.ContainsKey(p.Key))
                .OrderBy(p => p.Value)
                .Select(p => (Seq: p.Value, Event: calendar.Events[p.Key]))
                .Where(p => syncToken != null || ((showDeleted || Json.Str(p.Event, "status") != "cancelled") && EndsAfter(p.Event, calendar, timeMin)))
                .ToList();
            var page = changed.Take(maxResults).ToList();
            var answer = new JsonObject
            {
                ["kind"] = "calendar#events",
                ["etag"] = "\"" + snapshot.ToString(CultureInfo.InvariantCulture) + "\"",
                ["summary"] = calendar.Summary,
                ["updated"] = Json.UtcStamp(DateTime.UtcNow),
                ["timeZone"] = calendar.TimeZone,
                ["accessRole"] = "owner",
                ["defaultReminders"] = new JsonArray(new JsonObject { ["method"] = "popup", ["minutes"] = 10 }),
                ["items"] = new JsonArray(page.Select(p => (JsonNode)Output(p.Event, request)).ToArray())
            };
            if (changed.Count > page.Count)
            {
                answer["nextPageToken"] = $"{GoogleAccounts.Run}.{snapshot}.{page[^1].Seq}";
            }
            else
            {
                answer["nextSyncToken"] = $"{GoogleAccounts.Run}.{snapshot}";
            }
            return Json.Answer(answer);
        }
    }

    /// <summary>Tokens are "{run}.{change number}"; those of an earlier run are no longer valid.</summary>
    public static bool ParseToken(string token, out long seq)
    {
        var parts = token.Split('.');
        seq = 0;
        return parts.Length == 2 && parts[0] == GoogleAccounts.Run && long.TryParse(parts[^1], out seq) && seq <= GoogleAccounts.CurrentSeq;
    }

    private static bool EndsAfter(JsonObject ev, GoogleCalendarData calendar, DateTime? timeMin)
    {
        if (timeMin == null || ev["recurrence"] != null)
        {
            return true;
        }
        var end = Time(ev["end"], calendar.TimeZone) ?? Time(ev["originalStartTime"], calendar.TimeZone);
        return end == null || end > timeMin;
    }

    /// <summary>The UTC time of an EventDateTime {date|dateTime,timeZone} or of a plain string.</summary>
    public static DateTime? Time(JsonNode node, string calendarTimeZone)
    {
        if (node is JsonValue value)
        {
            return DateTimeOffset.TryParse(value.GetValue<string>(), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var plain)
                ? plain.UtcDateTime
                : null;
        }
        var date = Json.Str(node, "date");
        if (date != null)
        {
            return DateTime.ParseExact(date, "yyyy-MM-dd", CultureInfo.InvariantCulture, DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
        var dateTime = Json.Str(node, "dateTime");
        if (dateTime == null)
        {
            return null;
        }
        if (Regex.IsMatch(dateTime, "(Z|[+-]\\d\\d:?\\d\\d)$"))
        {
            return DateTimeOffset.Parse(dateTime, CultureInfo.InvariantCulture).UtcDateTime;
        }
        var local = DateTime.Parse(dateTime, CultureInfo.InvariantCulture);
        var zone = TimeZoneInfo.FindSystemTimeZoneById(Json.Str(node, "timeZone") ?? calendarTimeZone ?? "UTC");
        return TimeZoneInfo.ConvertTimeToUtc(DateTime.SpecifyKind(local, DateTimeKind.Unspecified), zone);
    }

    /// <summary>A copy to send; with timeZone=UTC the date-times are given in UTC, as Google does.</summary>
    private static JsonObject Output(JsonObject ev, HttpRequest request)
    {
        var copy = (JsonObject)ev.DeepClone();
        if (request.Query["timeZone"] == "UTC")
        {
            foreach (var name in new[] { "start", "end", "originalStartTime" })
            {
                if (copy[name]?["dateTime"] != null)
                {
                    copy[name]["dateTime"] = Time(copy[name], null)?.ToString("yyyy-MM-dd'T'HH:mm:ss'Z'", CultureInfo.InvariantCulture);
                }
            }
        }
        return copy;
    }

    /// <summary>Drops null members of objects (Google does not keep them).</summary>
    public static JsonNode WithoutNulls(JsonNode node)
    {
        if (node is JsonObject obj)
        {
            foreach (var (name, value) in obj.ToList())
            {
                if (value == null)
                {
                    obj.Remove(name);
                }
                else
                {
                    WithoutNulls(value);
                }
            }
        }
        else if (node is JsonArray array)
        {
            foreach (var item in array)
            {
                WithoutNulls(item);
            }
        }
        return node;
    }
}
