// Stands in for the cross-platform licensing service of PrideTia.Licenses PrideTia.Licenses
// (identity./api./account.licensing-service.example). It always refuses: the sign-in page sends the
// browser back to the app with error=access_denied, the token endpoint answers 400 invalid_grant, so
// no token is ever issued and every API call under /api/v1 answers 401; the account web site
// answers 403.
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class LicensingService
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/connect/authorize", (HttpRequest request) =>
        {
            string redirectUri = request.Query["redirect_uri"];
            if (string.IsNullOrEmpty(redirectUri))
            {
                return Results.BadRequest("redirect_uri is required");
            }
            var query = "error=access_denied&error_description=" + Uri.EscapeDataString("Sign-in to the licensing service is not available.");
            string state = request.Query["state"];
            if (!string.IsNullOrEmpty(state))
            {
                query += "&state=" + Uri.EscapeDataString(state);
            }
            return Results.Redirect(redirectUri + (redirectUri.Contains('?') ? "&" : "?") + query);
        }).RequireHost("identity.licensing-service.example");

        app.MapPost("/connect/token", () => Json.Answer(new JsonObject
        {
            ["error"] = "invalid_grant",
            ["error_description"] = "The licensing service issues no tokens."
        }, 400)).RequireHost("identity.licensing-service.example");

        app.Map("/api/v1/{**path}", (HttpResponse response) =>
        {
            response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
            return Results.StatusCode(401);
        }).RequireHost("api.licensing-service.example");

        app.Map("/{**path}", () => Results.Text("Account management is not available.", "text/plain", null, 403))
            .RequireHost("account.licensing-service.example");
    }
}
