/*
 * Implements IAppAnalytics with empty methods, so every tracking call is silently discarded.
 * Exposes internals to the test assembly.
 */
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("BraneLin.Apps.Common.Tests")]

namespace BraneLin.Apps.Common.Analytics;

internal class NoAppAnalytics : IAppAnalytics
{
    public void TrackError(Exception ex, bool fatal, string caller, string file, int lineNumber)
    {
    }

    public void TrackEvent(string eventCategory, string eventAction, string label = null, int value = 0)
    {
    }

    public void TrackTransaction(string transactionId, string productId, decimal price, string currencyCode)
    {
    }

    public void TrackView(string viewName)
    {
    }
}
