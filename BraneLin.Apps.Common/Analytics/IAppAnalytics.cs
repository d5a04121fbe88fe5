namespace BraneLin.Apps.Common.Analytics;

/// <summary>
/// An application analytics that will track views and events.
/// </summary>
public interface IAppAnalytics
{
    /// <summary>
    /// Track a view
    /// </summary>
    void TrackView(string viewName);

    /// <summary>
    /// Track an event
    /// </summary>
    void TrackEvent(string eventCategory, string eventAction, string? label = null, int value = 0);

    /// <summary>
    /// Track an error 
    /// </summary>
    void TrackError(Exception ex, bool fatal, string caller, string file, int lineNumber);

    /// <summary>
    /// Track a transaction, such as a subscription
    /// </summary>
    void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode);
}
