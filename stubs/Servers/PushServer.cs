// Stands in for the push registration server https://www.pushserver.example of XCalendarApp.Common
// NotificationServerClient: POST /registrations/registerdevice {DeviceID,ChannelUri,
// NotificationServicesType} and POST /registrations/registersubscription {AccountType,AccountID,
// CalendarID,Device} -> the subscription's GUID as a JSON string (the same GUID again for the same
// device, account and calendar). A test reads what was registered with
// GET https://stubs.test/push/devices and GET https://stubs.test/push/subscriptions.
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class PushServer
{
    private static readonly ConcurrentDictionary<string, JsonObject> Devices = new();
    private static readonly ConcurrentDictionary<string, JsonObject> Subscriptions = new();

    public static void Map(WebApplication app)
    {
        app.MapPost("/registrations/registerdevice", async (HttpRequest request) =>
        {
            var device = await Json.Body(request);
            var deviceId = ParseGuid(Json.Str(device, "DeviceID"));
            if (deviceId == null || string.IsNullOrEmpty(Json.Str(device, "ChannelUri")))
            {
                return Results.BadRequest("DeviceID and ChannelUri are required");
            }
            Devices[deviceId] = device;
            return Results.Ok();
        }).RequireHost("www.pushserver.example");

        app.MapPost("/registrations/registersubscription", async (HttpRequest request) =>
        {
            var subscription = await Json.Body(request);
            var deviceId = ParseGuid(Json.Str(subscription?["Device"], "DeviceID"));
            var accountId = Json.Str(subscription, "AccountID");
            if (deviceId == null || string.IsNullOrEmpty(accountId))
            {
                return Results.BadRequest("Device.DeviceID and AccountID are required");
            }
            var key = $"{deviceId}|{Json.Str(subscription, "AccountType")}|{accountId}|{Json.Str(subscription, "CalendarID")}";
            var stored = Subscriptions.GetOrAdd(key, _ => new JsonObject { ["Id"] = Guid.NewGuid().ToString() });
            stored["Registration"] = subscription;
            if (!string.IsNullOrEmpty(Json.Str(subscription["Device"], "ChannelUri")))
            {
                Devices[deviceId] = subscription["Device"].DeepClone().AsObject();
            }
            return Json.Answer(JsonValue.Create(Json.Str(stored, "Id")));
        }).RequireHost("www.pushserver.example");

        app.MapGet("/push/devices", () => Json.Answer(new JsonArray(Devices.Values.Select(d => (JsonNode)d.DeepClone()).ToArray())))
            .RequireHost("stubs.test");
        app.MapGet("/push/subscriptions", () => Json.Answer(new JsonArray(Subscriptions.Values.Select(s => (JsonNode)s.DeepClone()).ToArray())))
            .RequireHost("stubs.test");
    }

    private static string ParseGuid(string text) => Guid.TryParse(text, out var guid) ? guid.ToString() : null;
}
