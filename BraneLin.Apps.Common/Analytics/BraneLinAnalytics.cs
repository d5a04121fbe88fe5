/*
 * Implements IAppAnalytics over the injected IAnalyticsClient: errors go to LogError with their
 * caller location, while views, events and transactions become client log calls.
 */
using BraneLin.AnalyticsServer.Client;

namespace BraneLin.Apps.Common.Analytics;

/// <summary>
/// An IAppAnalytics that supports the branelin analytics project 
/// </summary>
internal class BraneLinAnalytics : IAppAnalytics
{
    /// <summary>
    /// The analytics client from the branelin analytics nuget 
    /// </summary>
    private readonly IAnalyticsClient _analyticsClient;

    public BraneLinAnalytics(IAnalyticsClient analyticsClient)
    {
        _analyticsClient = analyticsClient;
    }

    public void TrackError(Exception ex, bool fatal, string caller, string file, int lineNumber)
    {
        _analyticsClient.LogError(ex, fatal, caller, file, lineNumber);
    }

    public void TrackEvent(string eventCategory, string eventAction, string? label = null, int value = 0)
    {
        // The action text is sent twice, once as an application event and once as a trace entry.
        _analyticsClient.LogApplicationEvent(eventAction);
        _analyticsClient.LogIntelliTrace(eventAction);
    }

    public void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode)
    {
        // A transaction is written only as a trace line naming the product, e.g. product X gives
        // "Purchase X".
        _analyticsClient.LogIntelliTrace($"Purchase {productId}");
    }

    public void TrackView(string viewName)
    {
        _analyticsClient.LogIntelliTrace(viewName);
    }
}
