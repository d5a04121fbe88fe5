// Helpers shared by the stand-ins: JSON answers and request bodies (System.Text.Json nodes).
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class Json
{
    private static readonly JsonSerializerOptions Plain = new() { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };

    public static IResult Answer(JsonNode node, int status = 200)
    {
        return Results.Text(node?.ToJsonString(Plain) ?? "null", "application/json", null, status);
    }

    /// <summary>Reads the request body as a JSON object; null when it is empty or not an object.</summary>
    public static async Task<JsonObject> Body(HttpRequest request)
    {
        using var reader = new StreamReader(request.Body);
        var text = await reader.ReadToEndAsync();
        if (string.IsNullOrWhiteSpace(text))
        {
            return null;
        }
        try
        {
            return JsonNode.Parse(text) as JsonObject;
        }
        catch (JsonException)
        {
            return null;
        }
    }

    public static string Str(JsonNode node, string name)
    {
        var value = node?[name];
        return value is JsonValue v && v.TryGetValue(out string s) ? s : value?.ToJsonString();
    }

    public static string NewId() => Guid.NewGuid().ToString("N");

    public static string UtcStamp(DateTime utc) => utc.ToString("yyyy-MM-dd'T'HH:mm:ss.fff'Z'");
}
