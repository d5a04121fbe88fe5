// Stand-in for the Plugin.GoogleAnalytics package (not served): tracker configuration and transaction data.
namespace Plugin.GoogleAnalytics.Abstractions.Model;

public class TrackerConfig
{
    public string TrackingId { get; set; }
    public string AppId { get; set; }
    public string AppName { get; set; }
    public string AppVersion { get; set; }
    public bool AnonymizeIp { get; set; }
}

public class Transaction
{
    public string TransactionId { get; }
    /// <summary>Total cost in millionths of the currency unit.</summary>
    public long TotalCostInMicros { get; }
    public string CurrencyCode { get; set; }
    public List<TransactionItem> Items { get; } = new List<TransactionItem>();

    public Transaction(string transactionId, long totalCostInMicros)
    {
        TransactionId = transactionId;
        TotalCostInMicros = totalCostInMicros;
    }
}

public class TransactionItem
{
    public string SKU { get; set; }
    public string Name { get; set; }
}
