// Stands in for the Microsoft identity platform (https://login.microsoftonline.com/common/oauth2/v2.0/
// authorize and /token, as XCalendarApp.MicrosoftGraphProvider OAuth2MicrosoftSettings and XCalendarApp.MicrosoftProvider OAuth2MicrosoftSettings use them).
// Sign-in signs in the user named by login_hint, else test@outlook.test; the out-of-band redirect
// urn:ietf:wg:oauth:2.0:oob ends on /common/oauth2/nativeclient?code=... as Microsoft's does.
namespace Stubs.Servers;

public static class MicrosoftIdentity
{
    public const string DefaultEmail = "test@outlook.test";

    public static void Map(WebApplication app)
    {
        app.MapGet("/{tenant}/oauth2/v2.0/authorize", (HttpRequest request) =>
            OAuth.Authorize(request, "microsoft", DefaultEmail, email => Mailbox.User(email).Id,
                redirectUri => redirectUri == "urn:ietf:wg:oauth:2.0:oob" ? "https://login.microsoftonline.com/common/oauth2/nativeclient" : null))
            .RequireHost("login.microsoftonline.com");

        app.MapPost("/{tenant}/oauth2/v2.0/token", (HttpRequest request, string tenant) =>
            OAuth.Token(request, "microsoft", $"https://login.microsoftonline.com/{tenant}/v2.0"))
            .RequireHost("login.microsoftonline.com");

        app.MapGet("/{tenant}/oauth2/nativeclient", () => Results.Content("<html><body>Signed in.</body></html>", "text/html"))
            .RequireHost("login.microsoftonline.com");
    }
}
