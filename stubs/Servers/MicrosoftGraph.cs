// Stands in for Microsoft Graph v1.0 (https://graph.microsoft.com/v1.0) as XCalendarApp.MicrosoftGraphProvider MicrosoftGraphApi
// calls it: /me, /me/calendars, calendarView/delta (nextLink/deltaLink absolute and pointing here),
// /me/events/{id} get/patch/delete, events create, accept/tentativelyAccept/decline,
// /subscriptions, /me/contacts/delta. Also /me/calendars POST and /me/contacts POST/PATCH/DELETE,
// Graph's own calls, which a test uses to add data. An invitation (an event organized by someone
// else) is put in with the test-only POST https://stubs.test/microsoft/invitations?user=EMAIL
// [&calendar=ID] and an event body with organizer. Data comes from Mailbox.cs.
using System.Globalization;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

/// <summary>
/// Serves Graph-shaped JSON for the calendar, contact and subscription routes on the
/// graph.microsoft.com host, plus a test-only invitation route on stubs.test. Each route checks the
/// caller and then reads or changes the shared Mailbox data while holding Mailbox.Lock. Errors use
/// Graph's error object, built by Error.
/// </summary>
public static class MicrosoftGraph
{
    private const string Base = "https://graph.microsoft.com/v1.0";

    public static void Map(WebApplication app)
    {
        var api = app.MapGroup("/v1.0").RequireHost("graph.microsoft.com");

        api.MapGet("/me", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            return Json.Answer(new JsonObject
            {
                ["@odata.context"] = Base + "/$metadata#users/$entity",
                ["id"] = user.Id,
                ["displayName"] = user.DisplayName,
                ["mail"] = user.Email,
                ["userPrincipalName"] = user.Email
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
                    ["@odata.context"] = Base + "/$metadata#users('" + user.Id + "')/calendars",
                    ["value"] = new JsonArray(user.Calendars.Take(top).Select(c => (JsonNode)CalendarJson(user, c)).ToArray())
                });
            }
        });

        api.MapPost("/me/calendars", async (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            var name = Json.Str(Mailbox.Camel(await Json.Body(request)), "name");
            if (string.IsNullOrEmpty(name))
            {
                return Error(400, "ErrorInvalidRequest", "The calendar needs a name.");
            }
            lock (Mailbox.Lock)
            {
                var calendar = new MsCalendar { Id = Mailbox.NewId(), Name = name };
                user.Calendars.Add(calendar);
                return Json.Answer(CalendarJson(user, calendar), 201);
            }
        });

        api.MapGet("/me/calendars/{calendarId}/calendarView/delta", (HttpRequest request, string calendarId) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var page = Mailbox.DeltaPage(request, user, calendarId, request.Query["$skiptoken"], request.Query["$deltatoken"], out var skip, out var delta, out var status);
                return DeltaAnswer(page, status, $"{Base}/me/calendars/{calendarId}/calendarView/delta", "Collection(event)", skip, delta);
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
                var ev = body == null ? null : Mailbox.Create(user, calendar, body, false, out var error);
                return ev == null ? Error(400, "ErrorInvalidRequest", "The event needs start and end.") : Json.Answer(Mailbox.Output(ev), 201);
            }
        });

        api.MapGet("/me/events/{id}", (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var ev = Mailbox.Find(user, id, out _, out _);
                return ev == null ? NotFound() : Json.Answer(Mailbox.Output(ev));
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
                return patch == null ? Error(400, "BadRequest", "Empty Payload. JSON content expected.") : Json.Answer(Mailbox.Output(Mailbox.Patch(calendar, ev, series, patch)));
            }
        });

        MapDeleteAndAnswer(api);

        api.MapGet("/me/contacts/delta", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, "Contacts.Read");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var page = Mailbox.DeltaPage(request, user, null, request.Query["$skiptoken"], request.Query["$deltatoken"], out var skip, out var delta, out var status);
                return DeltaAnswer(page, status, $"{Base}/me/contacts/delta", "Collection(contact)", skip, delta);
            }
        });

        api.MapPost("/me/contacts", async (HttpRequest request) =>
        {
            // Creating, changing and deleting contacts asks only for Contacts.Read here, whereas
            // Graph needs Contacts.ReadWrite for writes.
            var user = Mailbox.Caller(request, "Contacts.Read");
            if (user == null) return Unauthorized();
            var body = await Json.Body(request) ?? new JsonObject();
            lock (Mailbox.Lock)
            {
                return Json.Answer(Mailbox.SaveContact(user, null, body).DeepClone(), 201);
            }
        });

        api.MapPatch("/me/contacts/{id}", async (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Contacts.Read");
            if (user == null) return Unauthorized();
            var body = await Json.Body(request) ?? new JsonObject();
            lock (Mailbox.Lock)
            {
                return !user.Contacts.ContainsKey(id) || user.DeletedContacts.Contains(id)
                    ? NotFound()
                    : Json.Answer(Mailbox.SaveContact(user, id, body).DeepClone());
            }
        });

        api.MapDelete("/me/contacts/{id}", (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Contacts.Read");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                if (!user.Contacts.TryGetValue(id, out var contact) || !user.DeletedContacts.Add(id))
                {
                    return NotFound();
                }
                Mailbox.TouchContact(user, contact);
                return Results.NoContent();
            }
        });

        api.MapGet("/subscriptions", (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                user.Subscriptions.RemoveAll(s => Expiry(s) < DateTime.UtcNow);
                return Json.Answer(new JsonObject
                {
                    ["@odata.context"] = Base + "/$metadata#subscriptions",
                    ["value"] = new JsonArray(user.Subscriptions.Select(s => s.DeepClone()).ToArray())
                });
            }
        });

        api.MapPost("/subscriptions", async (HttpRequest request) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            var body = (JsonObject)Mailbox.Camel(await Json.Body(request) ?? new JsonObject());
            // Only the required fields, an https notificationUrl and the expiry window are
            // checked. Graph also sends a validation request to notificationUrl before it creates
            // a subscription, and this stub never contacts that URL.
            var refusal = CheckSubscription(body, true);
            if (refusal != null)
            {
                return Error(400, "ExtensionError", refusal);
            }
            lock (Mailbox.Lock)
            {
                var subscription = new JsonObject
                {
                    ["id"] = Guid.NewGuid().ToString(),
                    ["resource"] = Json.Str(body, "resource"),
                    ["applicationId"] = "00000000-0000-0000-0000-000000000000",
                    ["changeType"] = Json.Str(body, "changeType"),
                    ["clientState"] = Json.Str(body, "clientState"),
                    ["notificationUrl"] = Json.Str(body, "notificationUrl"),
                    ["expirationDateTime"] = Json.Str(body, "expirationDateTime"),
                    ["creatorId"] = user.Id,
                    ["latestSupportedTlsVersion"] = Json.Str(body, "latestSupportedTlsVersion") ?? "v1_2"
                };
                user.Subscriptions.Add(subscription);
                return Json.Answer(subscription.DeepClone(), 201);
            }
        });

        api.MapPatch("/subscriptions/{id}", async (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            var body = (JsonObject)Mailbox.Camel(await Json.Body(request) ?? new JsonObject());
            var refusal = CheckSubscription(body, false);
            if (refusal != null)
            {
                return Error(400, "ExtensionError", refusal);
            }
            lock (Mailbox.Lock)
            {
                var subscription = user.Subscriptions.FirstOrDefault(s => Json.Str(s, "id") == id && Expiry(s) > DateTime.UtcNow);
                if (subscription == null)
                {
                    return Error(404, "ResourceNotFound", $"The object was not found. Subscription '{id}'.");
                }
                subscription["expirationDateTime"] = Json.Str(body, "expirationDateTime");
                return Json.Answer(subscription.DeepClone());
            }
        });

        api.MapDelete("/subscriptions/{id}", (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, null);
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                return user.Subscriptions.RemoveAll(s => Json.Str(s, "id") == id) > 0
                    ? Results.NoContent()
                    : Error(404, "ResourceNotFound", $"The object was not found. Subscription '{id}'.");
            }
        });

        app.MapPost("/microsoft/invitations", async (HttpRequest request) =>
        {
            var body = await Json.Body(request);
            if (body == null || Json.Str(Mailbox.Camel(body)?["organizer"]?["emailAddress"], "address") == null)
            {
                return Results.BadRequest("An invitation needs an event body with organizer.emailAddress.address");
            }
            var user = Mailbox.User((string)request.Query["user"] ?? MicrosoftIdentity.DefaultEmail);
            lock (Mailbox.Lock)
            {
                var calendar = request.Query.ContainsKey("calendar") ? Mailbox.Calendar(user, request.Query["calendar"]) : user.Calendars[0];
                if (calendar == null)
                {
                    return Results.NotFound();
                }
                var ev = Mailbox.Create(user, calendar, body, true, out var error);
                return ev == null ? Results.BadRequest(error) : Json.Answer(Mailbox.Output(ev), 201);
            }
        }).RequireHost("stubs.test");
    }

    /// <summary>
    /// Unlike Graph, color here is always "auto" and canShare, canViewPrivateItems and canEdit are
    /// always true. The POST ignores any color it is sent. changeKey comes from the id, so it never
    /// changes when the calendar does.
    /// </summary>
    private static JsonObject CalendarJson(MsUser user, MsCalendar calendar) => new()
    {
        ["id"] = calendar.Id,
        ["name"] = calendar.Name,
        ["color"] = "auto",
        ["changeKey"] = "CK" + calendar.Id.Substring(4, 8),
        ["canShare"] = true,
        ["canViewPrivateItems"] = true,
        ["canEdit"] = true,
        ["isDefaultCalendar"] = calendar == user.Calendars[0],
        ["owner"] = new JsonObject { ["name"] = user.DisplayName, ["address"] = user.Email }
    };

    private static IResult DeltaAnswer(List<JsonObject> page, int status, string link, string context, string skip, string delta)
    {
        if (status == 400)
        {
            return Error(400, "ErrorInvalidParameter", "startDateTime and endDateTime are required.");
        }
        if (status == 404)
        {
            return NotFound();
        }
        if (status == 410)
        {
            return Error(410, "SyncStateNotFound", "The sync state generation is not found.");
        }
        var answer = new JsonObject
        {
            ["@odata.context"] = Base + "/$metadata#" + context,
            ["value"] = new JsonArray(page.Select(p => (JsonNode)p).ToArray())
        };
        if (skip != null)
        {
            answer["@odata.nextLink"] = link + "?$skiptoken=" + skip;
        }
        else
        {
            answer["@odata.deltaLink"] = link + "?$deltatoken=" + delta;
        }
        return Json.Answer(answer);
    }

    public static DateTime Expiry(JsonObject subscription) =>
        DateTimeOffset.TryParse(Json.Str(subscription, "expirationDateTime"), CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal, out var expiry) ? expiry.UtcDateTime : DateTime.MinValue;

    /// <summary>Event subscriptions live at most 4230 minutes (Graph's limit for Outlook resources).</summary>
    private static string CheckSubscription(JsonObject body, bool create)
    {
        if (create && (string.IsNullOrEmpty(Json.Str(body, "resource")) || string.IsNullOrEmpty(Json.Str(body, "changeType")) || string.IsNullOrEmpty(Json.Str(body, "notificationUrl"))))
        {
            return "resource, changeType and notificationUrl are required.";
        }
        if (create && !Json.Str(body, "notificationUrl").StartsWith("https://", StringComparison.Ordinal))
        {
            return "Subscription validation request failed. Notification endpoint must use https.";
        }
        var expiry = Expiry(body);
        if (expiry < DateTime.UtcNow || expiry > DateTime.UtcNow.AddMinutes(4230))
        {
            return "Subscription expiration can only be 4230 minutes in the future.";
        }
        return null;
    }

    /// <summary>
    /// Deleting an event and answering an invitation: the same calls in Graph and Outlook REST.
    /// </summary>
    internal static void MapDeleteAndAnswer(RouteGroupBuilder api)
    {
        api.MapDelete("/me/events/{id}", (HttpRequest request, string id) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var ev = Mailbox.Find(user, id, out var calendar, out var series);
                if (ev == null)
                {
                    return NotFound();
                }
                Mailbox.Delete(calendar, ev, series);
                return Results.NoContent();
            }
        });

        api.MapPost("/me/events/{id}/{action}", (HttpRequest request, string id, string action) =>
        {
            var user = Mailbox.Caller(request, "Calendars.ReadWrite");
            if (user == null) return Unauthorized();
            lock (Mailbox.Lock)
            {
                var ev = Mailbox.Find(user, id, out var calendar, out var series);
                if (ev == null)
                {
                    return NotFound();
                }
                var refusal = Mailbox.Respond(calendar, ev, series, action);
                return refusal == null ? Results.Accepted() : Error(400, "ErrorInvalidRequest", refusal);
            }
        });
    }

    private static IResult NotFound() => Error(404, "ErrorItemNotFound", "The specified object was not found in the store.");

    private static IResult Unauthorized() => Error(401, "InvalidAuthenticationToken", "Access token is empty, expired or lacks the scope.");

    public static IResult Error(int status, string code, string message)
    {
        return Json.Answer(new JsonObject
        {
            ["error"] = new JsonObject
            {
                ["code"] = code,
                ["message"] = message,
                ["innerError"] = new JsonObject { ["date"] = Json.UtcStamp(DateTime.UtcNow), ["request-id"] = Guid.NewGuid().ToString() }
            }
        }, status);
    }
}
