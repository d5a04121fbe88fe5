// Stands in for https://config.example: the remote config files the app reads at start
// (license_config_android.json for BraneLin.RemoteConfig RemoteConfig, startup_message_config_android.json for BraneLin.StartupMessage
// StartupMessageService). Files come from the folder config/ (XCAL_CONFIG_DIR); a test may replace
// one with PUT https://stubs.test/config/NAME.json (kept in memory) and undo that with DELETE.
using System.Collections.Concurrent;

namespace Stubs.Servers;

public static class ConfigFiles
{
    private static readonly ConcurrentDictionary<string, string> Replaced = new();

    public static void Map(WebApplication app)
    {
        var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("XCAL_CONFIG_DIR") ?? "config");

        app.MapGet("/{name}.json", (string name) =>
        {
            if (Replaced.TryGetValue(name, out var text))
            {
                return Results.Text(text, "application/json");
            }
            var file = Path.Combine(folder, name + ".json");
            return name.IndexOfAny(['/', '\\']) < 0 && File.Exists(file)
                ? Results.Text(File.ReadAllText(file), "application/json")
                : Results.NotFound();
        }).RequireHost("config.example");

        app.MapPut("/config/{name}.json", async (string name, HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            Replaced[name] = await reader.ReadToEndAsync();
            return Results.NoContent();
        }).RequireHost("stubs.test");

        app.MapDelete("/config/{name}.json", (string name) =>
        {
            Replaced.TryRemove(name, out _);
            return Results.NoContent();
        }).RequireHost("stubs.test");
    }
}
