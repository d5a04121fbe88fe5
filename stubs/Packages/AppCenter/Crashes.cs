// Stand-in for the Microsoft.AppCenter.Crashes package (not served): errors are recorded in memory and sent nowhere.
namespace Microsoft.AppCenter.Crashes;

public class TrackedError
{
    public Exception Exception { get; set; }
    public IDictionary<string, string> Properties { get; set; }
}

public class Crashes
{
    public static List<TrackedError> TrackedErrors { get; } = new List<TrackedError>();

    public static void TrackError(Exception exception, IDictionary<string, string> properties = null)
    {
        lock (TrackedErrors)
        {
            TrackedErrors.Add(new TrackedError { Exception = exception, Properties = properties });
        }
    }
}
