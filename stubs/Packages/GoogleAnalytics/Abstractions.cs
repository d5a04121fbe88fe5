// Stand-in for the Plugin.GoogleAnalytics package (not served): a tracker that records every hit in memory and sends nothing.
using Plugin.GoogleAnalytics.Abstractions.Model;

namespace Plugin.GoogleAnalytics.Abstractions;

public interface ITracker
{
    void SendEvent(string category, string action, string label, int value);
    void SendException(string description, bool isFatal);
    void SendTransaction(Transaction transaction);
    void SendView(string screenName);
}

public interface IGoogleAnalytics
{
    TrackerConfig Config { get; }
    ITracker Tracker { get; }
    void InitTracker();
}

/// <summary>
/// Keeps each hit as the Measurement Protocol parameters it would carry (t, tid, ec, ea, ...);
/// nothing leaves the process.
/// </summary>
public class Tracker : ITracker
{
    private readonly TrackerConfig _config;

    /// <summary>
    /// Hits pile up in SentHits for the life of the tracker, where a test can read them; the
    /// Plugin.GoogleAnalytics tracker has no such list and posts each hit to the Google Analytics
    /// service instead.
    /// </summary>
    public List<Dictionary<string, string>> SentHits { get; } = new List<Dictionary<string, string>>();

    public Tracker(TrackerConfig config)
    {
        _config = config;
    }

    public void SendEvent(string category, string action, string label, int value)
    {
        var hit = NewHit("event");
        hit["ec"] = category;
        hit["ea"] = action;
        if (label != null)
        {
            hit["el"] = label;
        }
        hit["ev"] = value.ToString();
        Record(hit);
    }

    public void SendException(string description, bool isFatal)
    {
        var hit = NewHit("exception");
        hit["exd"] = description;
        hit["exf"] = isFatal ? "1" : "0";
        Record(hit);
    }

    public void SendTransaction(Transaction transaction)
    {
        var hit = NewHit("transaction");
        hit["ti"] = transaction.TransactionId;
        hit["tr"] = (transaction.TotalCostInMicros / 1000000m).ToString(System.Globalization.CultureInfo.InvariantCulture);
        hit["cu"] = transaction.CurrencyCode;
        Record(hit);

        foreach (var item in transaction.Items)
        {
            var itemHit = NewHit("item");
            itemHit["ti"] = transaction.TransactionId;
            itemHit["in"] = item.Name;
            itemHit["ic"] = item.SKU;
            itemHit["cu"] = transaction.CurrencyCode;
            Record(itemHit);
        }
    }

    public void SendView(string screenName)
    {
        var hit = NewHit("screenview");
        hit["cd"] = screenName;
        Record(hit);
    }

    private Dictionary<string, string> NewHit(string hitType)
    {
        var hit = new Dictionary<string, string>
        {
            { "t", hitType },
            { "tid", _config.TrackingId },
            { "an", _config.AppName },
            { "aid", _config.AppId },
            { "av", _config.AppVersion },
        };
        if (_config.AnonymizeIp)
        {
            hit["aip"] = "1";
        }
        return hit;
    }

    private void Record(Dictionary<string, string> hit)
    {
        lock (SentHits)
        {
            SentHits.Add(hit);
        }
    }
}

public class GoogleAnalyticsImplementation : IGoogleAnalytics
{
    public TrackerConfig Config { get; } = new TrackerConfig();
    public ITracker Tracker { get; private set; }

    public void InitTracker()
    {
        Tracker = new Tracker(Config);
    }
}
