// Stands in for a WebCal server (XCalendarApp.WebCalProvider WebCalApi): serves the .ics files of the folder webcal/
// (XCAL_WEBCAL_DIR) as https://webcal.test/NAME.ics and, for webcal:// links, http://webcal.test/NAME.ics.
// A test may drop files there, or put one in memory with PUT https://stubs.test/webcal/NAME.ics.
using System.Collections.Concurrent;

namespace Stubs.Servers;

public static class WebCal
{
    private static readonly ConcurrentDictionary<string, string> Put = new();

    public static void Map(WebApplication app)
    {
        var folder = Path.GetFullPath(Environment.GetEnvironmentVariable("XCAL_WEBCAL_DIR") ?? "webcal");

        app.MapGet("/{name}.ics", (string name) =>
        {
            if (Put.TryGetValue(name, out var text))
            {
                return Results.Text(text, "text/calendar");
            }
            var file = Path.Combine(folder, name + ".ics");
            return name.IndexOfAny(['/', '\\']) < 0 && File.Exists(file)
                ? Results.Text(File.ReadAllText(file), "text/calendar")
                : Results.NotFound();
        }).RequireHost("webcal.test");

        app.MapPut("/webcal/{name}.ics", async (string name, HttpRequest request) =>
        {
            using var reader = new StreamReader(request.Body);
            Put[name] = await reader.ReadToEndAsync();
            return Results.NoContent();
        }).RequireHost("stubs.test");
    }
}
