// Stands in for the Android side of Microsoft.Maui Essentials as the Droid code calls it (the served package's
// plain build throws on use): app folders under Context.DataDirectory, SecureStorage kept in a file of the app's
// data folder, Share recorded (host hook Share.Requests), network access (host hook Connectivity.Current) and
// haptic feedback (host hook HapticFeedback.Performed).
using Android.Content;

namespace Microsoft.Maui.Storage
{
    public static class FileSystem
    {
        public static string AppDataDirectory => Folder("files");

        public static string CacheDirectory => Folder("cache");

        private static string Folder(string name)
        {
            var path = Path.Combine(Context.DataDirectory, name);
            Directory.CreateDirectory(path);
            return path;
        }
    }

    /// <summary>
    /// Values are kept as unencrypted JSON in the app's data folder, unlike MAUI, which encrypts
    /// them.
    /// </summary>
    public static class SecureStorage
    {
        private static readonly object _lock = new object();

        private static string StorePath => Path.Combine(Context.DataDirectory, "shared_prefs", "secure_storage.json");

        private static Dictionary<string, string> Load() => File.Exists(StorePath)
            ? System.Text.Json.JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(StorePath))
            : new Dictionary<string, string>();

        private static void Save(Dictionary<string, string> values)
        {
            Directory.CreateDirectory(Path.GetDirectoryName(StorePath));
            File.WriteAllText(StorePath, System.Text.Json.JsonSerializer.Serialize(values));
        }

        public static Task<string> GetAsync(string key)
        {
            lock (_lock) return Task.FromResult(Load().TryGetValue(key, out var value) ? value : null);
        }

        public static Task SetAsync(string key, string value)
        {
            lock (_lock)
            {
                var values = Load();
                values[key] = value;
                Save(values);
            }
            return Task.CompletedTask;
        }

        public static bool Remove(string key)
        {
            lock (_lock)
            {
                var values = Load();
                var removed = values.Remove(key);
                Save(values);
                return removed;
            }
        }
    }
}

namespace Microsoft.Maui.ApplicationModel
{
    public class FeatureNotSupportedException : NotSupportedException
    {
        public FeatureNotSupportedException() { }
        public FeatureNotSupportedException(string message) : base(message) { }
    }
}

namespace Microsoft.Maui.ApplicationModel.DataTransfer
{
    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        /// <summary>Host hook: the share requests made, in order.</summary>
        public static List<ShareFileRequest> Requests { get; } = new List<ShareFileRequest>();

        /// <summary>
        /// Only records the request; no share sheet opens, unlike MAUI.
        /// </summary>
        public static Task RequestAsync(ShareFileRequest request)
        {
            lock (Requests) Requests.Add(request);
            return Task.CompletedTask;
        }
    }
}

namespace Microsoft.Maui.Networking
{
    /// <summary>
    /// Local and ConstrainedInternet are left out here, unlike MAUI's NetworkAccess.
    /// </summary>
    public enum NetworkAccess
    {
        Unknown = 0,
        None = 1,
        Internet = 4
    }

    public static class Connectivity
    {
        /// <summary>The device's connectivity (host hook: set NetworkAccess on it).</summary>
        public static HostConnectivity Current { get; } = new HostConnectivity();

        public sealed class HostConnectivity
        {
            public NetworkAccess NetworkAccess { get; set; } = NetworkAccess.Internet;
        }
    }
}

namespace Microsoft.Maui.Devices
{
    public enum HapticFeedbackType
    {
        Click = 0,
        LongPress = 1
    }

    public static class HapticFeedback
    {
        /// <summary>Host hook: the feedback performed, in order.</summary>
        public static List<HapticFeedbackType> Performed { get; } = new List<HapticFeedbackType>();

        /// <summary>
        /// Only records the type; the device does not vibrate, unlike MAUI.
        /// </summary>
        public static void Perform(HapticFeedbackType type = HapticFeedbackType.Click)
        {
            lock (Performed) Performed.Add(type);
        }
    }
}
