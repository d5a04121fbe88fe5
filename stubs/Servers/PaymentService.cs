// Stands in for https://payment-service.example, the purchase verification server of BraneLin.Licenses
// PurchaseVerificationService: GET /api/health (warm-up) and GET /api/VerifyPlayStore. No payment is
// taken here, so it knows no purchase and refuses every verification (402).
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class PaymentService
{
    public static void Map(WebApplication app)
    {
        app.MapGet("/api/health", () => Results.Text("Healthy")).RequireHost("payment-service.example");

        app.MapGet("/api/VerifyPlayStore", () => Json.Answer(new JsonObject { ["Message"] = "No purchase known to verify." }, 402))
            .RequireHost("payment-service.example");
    }
}
