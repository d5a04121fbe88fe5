using System.Threading.Tasks;
using Plugin.InAppBilling;

namespace BraneLin.Licenses;

/// <summary>
/// Dummy IapVerificationService that always returns true
/// </summary>
internal class DummyPurchaseVerificationService : IInAppBillingVerifyPurchase
{
    public DummyPurchaseVerificationService()
    {
    }

    public Task Warmup()
    {
        // Nothing to prepare, so warmup finishes at once.
        return Task.CompletedTask;
    }

    /// <summary>
    /// Every argument is ignored, so any purchase passes, even with null or empty data or
    /// signature.
    /// </summary>
    public Task<bool> VerifyPurchase(string signedData, string signature, string? productId = null,
        string? transactionId = null)
    {
        // Always return true
        return Task.FromResult(true);
    }
}
