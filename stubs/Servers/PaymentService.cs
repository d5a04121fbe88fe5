// Stands in for https://payment-service.example, the purchase verification server of 005
// PurchaseVerificationService: GET /api/health (warm-up) and GET /api/VerifyPlayStore. The app sends
// nothing that names the purchase, so a verification succeeds only while the server knows a purchase:
// a test registers one with POST https://stubs.test/payment/purchases {"ProductId","TransactionId"}
// and removes them with DELETE https://stubs.test/payment/purchases. Without one it refuses (402).
using System.Collections.Concurrent;
using System.Text.Json.Nodes;

namespace Stubs.Servers;

public static class PaymentService
{
    private static readonly ConcurrentDictionary<string, JsonObject> Purchases = new();

    public static void Map(WebApplication app)
    {
        app.MapGet("/api/health", () => Results.Text("Healthy")).RequireHost("payment-service.example");

        app.MapGet("/api/VerifyPlayStore", () =>
        {
            var purchase = Purchases.Values.FirstOrDefault();
            return purchase == null
                ? Json.Answer(new JsonObject { ["Message"] = "No purchase known to verify." }, 402)
                : Json.Answer(new JsonObject { ["Verified"] = true, ["ProductId"] = Json.Str(purchase, "ProductId"), ["TransactionId"] = Json.Str(purchase, "TransactionId") });
        }).RequireHost("payment-service.example");

        app.MapPost("/payment/purchases", async (HttpRequest request) =>
        {
            var purchase = await Json.Body(request);
            if (purchase == null || string.IsNullOrEmpty(Json.Str(purchase, "ProductId")))
            {
                return Results.BadRequest("ProductId is required");
            }
            var transactionId = Json.Str(purchase, "TransactionId") ?? Json.NewId();
            purchase["TransactionId"] = transactionId;
            Purchases[transactionId] = purchase;
            return Json.Answer(purchase, 201);
        }).RequireHost("stubs.test");

        app.MapDelete("/payment/purchases", () =>
        {
            Purchases.Clear();
            return Results.NoContent();
        }).RequireHost("stubs.test");
    }
}
