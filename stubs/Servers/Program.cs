// Stands in for the outside servers the app talks to that can't be had here (config files, payment
// verification, licensing, push registration, WebCal files, Google, Microsoft identity + Graph,
// Outlook REST, Exchange EWS and Autodiscover), and hands the requests for the fixed CalDAV/CardDAV
// servers (iCloud, mailbox.org, GMX, Yahoo) to Radicale (DavProxy.cs). One program answers for all of
// their host names, which /etc/hosts points at this machine: HTTPS on 443 (certificate from stubs/servers.sh's own CA) and HTTP on 80.
// Test-only control endpoints live on the host name stubs.test.
using System.Net;
using System.Security.Cryptography.X509Certificates;
using Stubs.Servers;

var builder = WebApplication.CreateBuilder(args);
var httpsPort = int.Parse(Environment.GetEnvironmentVariable("XCAL_HTTPS_PORT") ?? "443");
var httpPort = int.Parse(Environment.GetEnvironmentVariable("XCAL_HTTP_PORT") ?? "80");
var certificate = X509Certificate2.CreateFromPemFile(
    Environment.GetEnvironmentVariable("XCAL_CERT") ?? "server.crt",
    Environment.GetEnvironmentVariable("XCAL_KEY") ?? "server.key");
builder.WebHost.ConfigureKestrel(kestrel =>
{
    kestrel.Listen(IPAddress.Loopback, httpPort);
    kestrel.Listen(IPAddress.Loopback, httpsPort, listen => listen.UseHttps(certificate));
});
builder.Logging.ClearProviders();

var app = builder.Build();

// One line per request, so a test's log shows what the app asked.
app.Use(async (context, next) =>
{
    await next();
    Console.WriteLine($"{DateTime.UtcNow:HH:mm:ss} {context.Request.Method} {context.Request.Host}{context.Request.Path}{context.Request.QueryString} -> {context.Response.StatusCode}");
});

DavProxy.Map(app);
app.MapGet("/", () => "stand-in servers are running").RequireHost("stubs.test");
OAuth.Map(app);
ConfigFiles.Map(app);
PaymentService.Map(app);
LicensingService.Map(app);
PushServer.Map(app);
WebCal.Map(app);
GoogleAccounts.Map(app);
GoogleCalendar.Map(app);
GooglePeople.Map(app);
MicrosoftIdentity.Map(app);
MicrosoftGraph.Map(app);
OutlookRest.Map(app);
Ews.Map(app);

app.Run();
