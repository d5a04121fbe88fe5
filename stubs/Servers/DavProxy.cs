// Stands in for the fixed CalDAV/CardDAV servers that the app's account types name (XCalendarApp.CalDavProvider): iCloud
// (caldav.icloud.com, contacts.icloud.com), mailbox.org (dav.mailbox.org, its CardDAV under /carddav),
// GMX (caldav.gmx.net/{user}) and Yahoo (caldav.calendar.yahoo.com/dav/). It hands each of their
// requests to the real Radicale of stubs/servers.sh (XCAL_DAV_URL, https://dav.test:5232) without the
// path prefix that the app puts before Radicale's paths, and tells Radicale of that prefix
// (X-Script-Name), so that the hrefs it answers carry it.
namespace Stubs.Servers;

public static class DavProxy
{
    /// <summary>The host names and the path prefix under which Radicale answers for them (longest first).</summary>
    private static readonly (string Host, string Prefix)[] Mounts =
    [
        ("caldav.icloud.com", ""), ("contacts.icloud.com", ""), ("dav.mailbox.org", "/carddav"), ("dav.mailbox.org", ""),
        ("caldav.gmx.net", ""), ("caldav.calendar.yahoo.com", "/dav"),
    ];

    private static readonly HttpClient Radicale = new(new HttpClientHandler { AllowAutoRedirect = false, UseCookies = false });

    public static void Map(WebApplication app)
    {
        var target = (Environment.GetEnvironmentVariable("XCAL_DAV_URL") ?? "https://dav.test:5232").TrimEnd('/');
        app.Use(async (context, next) =>
        {
            var path = context.Request.Path.Value ?? "/";
            var (host, prefix) = Mounts.FirstOrDefault(m => m.Host == context.Request.Host.Host
                && (m.Prefix == "" || path == m.Prefix || path.StartsWith(m.Prefix + "/", StringComparison.Ordinal)));
            if (host == null)
            {
                await next();
                return;
            }

            var rest = path[prefix.Length..];
            var request = new HttpRequestMessage(new HttpMethod(context.Request.Method), target + (rest == "" ? "/" : rest) + context.Request.QueryString);
            if (context.Request.ContentLength > 0 || context.Request.Headers.TransferEncoding.Count > 0)
            {
                request.Content = new StreamContent(context.Request.Body);
            }
            foreach (var (name, values) in context.Request.Headers)
            {
                if (name is "Host" or "Transfer-Encoding") continue;
                if (!request.Headers.TryAddWithoutValidation(name, values.ToArray()))
                {
                    request.Content?.Headers.TryAddWithoutValidation(name, values.ToArray());
                }
            }
            if (prefix != "")
            {
                request.Headers.Add("X-Script-Name", prefix);
            }

            using var response = await Radicale.SendAsync(request, HttpCompletionOption.ResponseHeadersRead, context.RequestAborted);
            context.Response.StatusCode = (int)response.StatusCode;
            foreach (var (name, values) in response.Headers.Concat(response.Content.Headers))
            {
                if (name != "Transfer-Encoding") context.Response.Headers[name] = values.ToArray();
            }
            await response.Content.CopyToAsync(context.Response.Body);
        });
    }
}
