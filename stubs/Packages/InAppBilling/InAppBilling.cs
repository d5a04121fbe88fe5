// Stand-in for the Plugin.InAppBilling package (not served): a store that answers unpaid; it lists its catalogue's products,
// holds no purchases and no purchase succeeds.
namespace Plugin.InAppBilling;

public enum ItemType
{
    InAppPurchase
}

public enum PurchaseState
{
    Purchased,
    Restored,
    Refunded,
    Purchasing,
    Pending,
    PaymentPending,
    Failed,
    Deferred,
    Canceled
}

public enum PurchaseError
{
    UserCancelled,
    AlreadyOwned,
    ItemUnavailable
}

public class InAppBillingPurchaseException : Exception
{
    public PurchaseError PurchaseError { get; }

    public InAppBillingPurchaseException(PurchaseError error, string message)
        : base(message)
    {
        PurchaseError = error;
    }
}

public class InAppBillingPurchase
{
    public string Id { get; set; }
    public string ProductId { get; set; }
    public PurchaseState State { get; set; }
    public string PurchaseToken { get; set; }
    public string SignedData { get; set; }
    public string Signature { get; set; }
    public bool IsAcknowledged { get; set; }
}

public class InAppBillingProduct
{
    public string LocalizedPrice { get; set; }
}

public interface IInAppBillingVerifyPurchase
{
    Task Warmup();
    Task<bool> VerifyPurchase(string signedData, string signature, string productId = null, string transactionId = null);
}

public interface IInAppBilling
{
    Task<bool> ConnectAsync(bool enablePendingPurchases = true);
    Task DisconnectAsync();
    Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds);
    Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType);
    Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null);
    Task<bool> AcknowledgePurchaseAsync(string purchaseToken);
}

/// <summary>
/// A store that takes no payment: it lists the products of its catalogue with their prices, but every
/// purchase fails. The only purchases it holds are the ones a test adds itself with AddPurchaseForTest.
/// </summary>
public class InAppBillingImplementation : IInAppBilling
{
    /// <summary>The store's catalogue: product id and localized price (the app's premium product).</summary>
    private static readonly Dictionary<string, string> Catalogue = new Dictionary<string, string> { ["STORE_APP_ID_PLACEHOLDER"] = "€ 2,99" };

    private readonly List<InAppBillingPurchase> _purchases = new List<InAppBillingPurchase>();

    public Task<bool> ConnectAsync(bool enablePendingPurchases = true)
    {
        return Task.FromResult(true);
    }

    public Task DisconnectAsync()
    {
        return Task.CompletedTask;
    }

    public Task<IEnumerable<InAppBillingProduct>> GetProductInfoAsync(ItemType itemType, params string[] productIds)
    {
        return Task.FromResult<IEnumerable<InAppBillingProduct>>(productIds.Where(Catalogue.ContainsKey)
            .Select(id => new InAppBillingProduct { LocalizedPrice = Catalogue[id] }).ToList());
    }

    public Task<IEnumerable<InAppBillingPurchase>> GetPurchasesAsync(ItemType itemType)
    {
        lock (_purchases)
        {
            return Task.FromResult<IEnumerable<InAppBillingPurchase>>(_purchases.ToList());
        }
    }

    public Task<InAppBillingPurchase> PurchaseAsync(string productId, ItemType itemType, IInAppBillingVerifyPurchase verifyPurchase = null)
    {
        lock (_purchases)
        {
            if (_purchases.Any(p => p.ProductId == productId && p.State == PurchaseState.Purchased))
            {
                return Task.FromException<InAppBillingPurchase>(
                    new InAppBillingPurchaseException(PurchaseError.AlreadyOwned, $"Product {productId} is already owned"));
            }
        }

        return Task.FromException<InAppBillingPurchase>(
            new InAppBillingPurchaseException(PurchaseError.ItemUnavailable, $"Product {productId} cannot be bought here"));
    }

    public Task<bool> AcknowledgePurchaseAsync(string purchaseToken)
    {
        lock (_purchases)
        {
            var purchase = _purchases.FirstOrDefault(p => p.PurchaseToken == purchaseToken);
            if (purchase == null)
            {
                return Task.FromResult(false);
            }

            purchase.IsAcknowledged = true;
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// For tests only: adds a purchase that GetPurchasesAsync returns from then on.
    /// </summary>
    public void AddPurchaseForTest(InAppBillingPurchase purchase)
    {
        lock (_purchases)
        {
            _purchases.Add(purchase);
        }
    }
}
