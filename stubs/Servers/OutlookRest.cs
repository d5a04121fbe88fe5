// Stands in for the Outlook REST API v2.0 (https://outlook.office.com/api/v2.0) as the older XCalendarApp.MicrosoftProvider
// MicrosoftApi calls it: /me, /me/calendars, the calendar view with odata.track-changes
// ($skiptoken / $deltatoken, deleted items as $deletedEntity), /me/events/{id} get/patch/delete,
// events create, accept/tentativelyaccept/decline, /me/contacts with track-changes, and
// /me/subscriptions. Same mailbox as Graph (Mailbox.cs), answered in Outlook's PascalCase form.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class OutlookRest
{
    private const string Base = "https://outlook.office.com/api/v2.0";
    private static readonly Dictionary<string, List<JsonObject>> Subscriptions = new();
    private static readonly HashSet<string> EnumNames = ["Type", "Response", "ShowAs", "Importance", "ContentType", "Index", "FirstDayOfWeek", "DaysOfWeek", "Sensitivity"];

    public static void Map(WebApplication app)
    {
        var api = app.MapGroup("/api/v2.0").RequireHost("outlook.office.com");

        api.MapGet("/me", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            return Json.Answer(new JsonObject
            {
                ["@odata.context"] = Base + "/$metadata#Me",
                ["@odata.id"] = $"{Base}/Users('{user.Id}')",
                ["Id"] = user.Id,
                ["EmailAddress"] = user.Email,
                ["DisplayName"] = user.DisplayName,
                ["Alias"] = user.Email.Split('@')[0],
                ["MailboxGuid"] = user.Id
            });
        });

        api.MapGet("/me/calendars", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            var top = int.TryParse(request.Query["$top"], out var n) ? n : 10;
            lock (Mailbox.Lock)
            {
                return Json.Answer(new JsonObject
                {
                    ["@odata.context"] = Base + "/$metadata#Me/Calendars",
                    ["value"] = new JsonArray(user.Calendars.Take(top).Select(c => (JsonNode)new JsonObject
                    {
                        ["Id"] = c.Id,
                        ["Name"] = c.Name,
                        ["Color"] = "Auto",
                        ["ChangeKey"] = "CK" + c.Id.Substring(4, 8),
                        ["CanShare"] = true,
                        ["CanViewPrivateItems"] = true,
                        ["CanEdit"] = true,
                        ["Owner"] = new JsonObject { ["Name"] = user.DisplayName, ["Address"] = user.Email }
                    }).ToArray())
                });
            }
        });

        api.MapGet("/me/calendars/{calendarId}/calendarview", (HttpRequest request, string calendarId) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var page = Mailbox.DeltaPage(request, user, calendarId, request.Query["$skiptoken"], request.Query["$deltatoken"], out var skip, out var delta, out var status);
                var link = $"{Base}/me/calendars/{calendarId}/calendarview?startDateTime={request.Query["startDateTime"]}&endDateTime={request.Query["endDateTime"]}";
                return TrackedAnswer(page, status, link, "Me/Calendars('" + calendarId + "')/CalendarView", skip, delta);
            }
        });

        api.MapGet("/me/contacts", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, "Contacts.Read");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var page = Mailbox.DeltaPage(request, user, null, request.Query["$skiptoken"], request.Query["$deltatoken"], out var skip, out var delta, out var status);
                return TrackedAnswer(page, status, $"{Base}/me/contacts?", "Me/Contacts", skip, delta);
            }
        });

        api.MapPost("/me/calendars/{calendarId}/events", async (HttpRequest request, string calendarId) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            var body = await Json.Body(request);
            lock (Mailbox.Lock)
            {
                var calendar = Mailbox.Calendar(user, calendarId);
                if (calendar == null)
                {
                    return NotFound();
                }
                var ev = body == null ? null : Mailbox.Create(user, calendar, body, false, out _);
                return ev == null ? MicrosoftGraph.Error(400, "ErrorInvalidRequest", "The event needs Start and End.") : Json.Answer(Pascal(Mailbox.Output(ev)), 201);
            }
        });

        api.MapGet("/me/events/{id}", (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var ev = Mailbox.Find(user, id, out _, out _);
                return ev == null ? NotFound() : Json.Answer(Pascal(Mailbox.Output(ev)));
            }
        });

        api.MapPatch("/me/events/{id}", async (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            var patch = await Json.Body(request);
            lock (Mailbox.Lock)
            {
                var ev = Mailbox.Find(user, id, out var calendar, out var series);
                if (ev == null)
                {
                    return NotFound();
                }
                return patch == null ? MicrosoftGraph.Error(400, "ErrorInvalidRequest", "Empty payload.") : Json.Answer(Pascal(Mailbox.Output(Mailbox.Patch(calendar, ev, series, patch))));
            }
        });

        MicrosoftGraph.MapDeleteAndAnswer(api);

        api.MapPost("/me/subscriptions", async (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            var body = (JsonObject)Mailbox.Camel(await Json.Body(request) ?? new JsonObject());
            if (string.IsNullOrEmpty(Json.Str(body, "resource")) || string.IsNullOrEmpty(Json.Str(body, "notificationURL")) || string.IsNullOrEmpty(Json.Str(body, "changeType")))
            {
                return MicrosoftGraph.Error(400, "ErrorInvalidParameter", "Resource, NotificationURL and ChangeType are required.");
            }
            // No validation request goes to NotificationURL here. Outlook posts a validation token
            // to that URL and fails the subscription unless the token is echoed back.
            lock (Mailbox.Lock)
            {
                var id = Json.NewId();
                var subscription = new JsonObject
                {
                    ["@odata.context"] = Base + "/$metadata#Me/Subscriptions/$entity",
                    ["@odata.type"] = "#Microsoft.OutlookServices.PushSubscription",
                    ["@odata.id"] = $"{Base}/Users('{user.Id}')/Subscriptions('{id}')",
                    ["Id"] = id,
                    ["Resource"] = Json.Str(body, "resource"),
                    ["ChangeType"] = Json.Str(body, "changeType"),
                    ["ClientState"] = Json.Str(body, "clientState"),
                    ["NotificationURL"] = Json.Str(body, "notificationURL"),
                    ["SubscriptionExpirationDateTime"] = Expiration(body)
                };
                if (!Subscriptions.TryGetValue(user.Email, out var list))
                {
                    Subscriptions[user.Email] = list = new List<JsonObject>();
                }
                list.Add(subscription);
                return Json.Answer(subscription.DeepClone(), 201);
            }
        });

        api.MapPatch("/me/subscriptions('{id}')", async (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            var body = (JsonObject)Mailbox.Camel(await Json.Body(request) ?? new JsonObject());
            lock (Mailbox.Lock)
            {
                var subscription = Subscriptions.GetValueOrDefault(user.Email)?.FirstOrDefault(s => Json.Str(s, "Id") == id
                    && DateTimeOffset.Parse(Json.Str(s, "SubscriptionExpirationDateTime"), CultureInfo.InvariantCulture) > DateTimeOffset.UtcNow);
                if (subscription == null)
                {
                    return MicrosoftGraph.Error(404, "ErrorItemNotFound", "The subscription was not found.");
                }
                subscription["SubscriptionExpirationDateTime"] = Expiration(body);
                return Json.Answer(subscription.DeepClone());
            }
        });
    }

    /// <summary>The asked expiration, at most 4230 minutes (Outlook's limit) from now.</summary>
    private static string Expiration(JsonObject body)
    {
        var longest = DateTime.UtcNow.AddMinutes(4230);
        var asked = DateTimeOffset.TryParse(Json.Str(body, "subscriptionExpirationDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var value)
            ? value.UtcDateTime
            : longest;
        return Json.UtcStamp(asked > longest ? longest : asked);
    }

    private static IResult TrackedAnswer(List<JsonObject> page, int status, string link, string context, string skip, string delta)
    {
        if (status == 400)
        {
            return MicrosoftGraph.Error(400, "ErrorInvalidParameter", "StartDateTime and EndDateTime are required.");
        }
        if (status == 404)
        {
            return NotFound();
        }
        if (status == 410)
        {
            return MicrosoftGraph.Error(410, "ErrorSyncStateNotFound", "The sync state is not valid.");
        }
        var separator = link.EndsWith('?') ? "" : "&";
        var answer = new JsonObject
        {
            ["@odata.context"] = Base + "/$metadata#" + context,
            ["value"] = new JsonArray(page.Select(item => item["@removed"] != null
                ? (JsonNode)new JsonObject { ["@odata.context"] = Base + "/$metadata#" + context + "/$deletedEntity", ["Id"] = Json.Str(item, "id"), ["Reason"] = "deleted" }
                : Pascal(item)).ToArray())
        };
        if (skip != null)
        {
            answer["@odata.nextLink"] = link + separator + "$skiptoken=" + skip;
        }
        else
        {
            answer["@odata.deltaLink"] = link + separator + "$deltatoken=" + delta;
        }
        return Json.Answer(answer);
    }

    /// <summary>Outlook's form of a Graph object: PascalCase names and enum values.</summary>
    private static JsonNode Pascal(JsonNode node, string name = null)
    {
        switch (node)
        {
            case JsonObject obj:
                var copy = new JsonObject();
                foreach (var (key, value) in obj)
                {
                    var pascal = key.StartsWith('@') || key == "iCalUId" ? key : char.ToUpperInvariant(key[0]) + key.Substring(1);
                    copy[pascal] = Pascal(value?.DeepClone(), pascal);
                }
                return copy;
            case JsonArray array:
                return new JsonArray(array.Select(item => Pascal(item?.DeepClone(), name)).ToArray());
            case JsonValue value when name != null && EnumNames.Contains(name) && value.TryGetValue(out string text) && text.Length > 0:
                return text == "html" ? "HTML" : char.ToUpperInvariant(text[0]) + text.Substring(1);
            default:
                return node;
        }
    }

    private static IResult NotFound() => MicrosoftGraph.Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");

    private static IResult Unauthorized() => MicrosoftGraph.Error(401, "InvalidAuthenticationToken", "Access token is empty, expired or lacks the scope.");
}
