// Stand-in for the Microsoft.AppCenter.Analytics package (not served): events are recorded in memory and sent nowhere.
namespace Microsoft.AppCenter.Analytics;

public class TrackedEvent
{
    public string Name { get; set; }
    public IDictionary<string, string> Properties { get; set; }
}

public class Analytics
{
    public static List<TrackedEvent> TrackedEvents { get; } = new List<TrackedEvent>();

    public static void TrackEvent(string name, IDictionary<string, string> properties = null)
    {
        lock (TrackedEvents)
        {
            TrackedEvents.Add(new TrackedEvent { Name = name, Properties = properties });
        }
    }
}
