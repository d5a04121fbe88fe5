// Stands in for Firebase (Analytics, Crashlytics, Instance ID, Messaging): nothing is sent; what the app logs is
// recorded (host hooks FirebaseAnalytics.Events, FirebaseCrashlytics.Instance.Reports), the device token is the
// host's (FirebaseInstanceId.Instance.Token), and the host delivers push messages by calling OnMessageReceived with
// a RemoteMessage it builds.
using Android.Content;
using Android.OS;

namespace Firebase.Analytics
{
    public sealed class FirebaseAnalytics : Java.Lang.Object
    {
        private static readonly FirebaseAnalytics _instance = new FirebaseAnalytics();

        /// <summary>Host hook: the events logged (name, parameters).</summary>
        public static List<(string Name, Bundle Parameters)> Events { get; } = new List<(string, Bundle)>();

        public bool CollectionEnabled { get; private set; }
        public long SessionTimeoutMillis { get; private set; } = 1800000;

        public static FirebaseAnalytics GetInstance(Context context) => _instance;

        public void SetAnalyticsCollectionEnabled(bool enabled) { CollectionEnabled = enabled; }

        public void SetSessionTimeoutDuration(long milliseconds) { SessionTimeoutMillis = milliseconds; }

        public void LogEvent(string name, Bundle parameters)
        {
            if (!CollectionEnabled) return;
            lock (Events) Events.Add((name, parameters));
        }
    }
}

namespace Firebase.Crashlytics
{
    public sealed class FirebaseCrashlytics : Java.Lang.Object
    {
        private readonly Dictionary<string, string> _keys = new Dictionary<string, string>();

        private FirebaseCrashlytics() { }

        public static FirebaseCrashlytics Instance { get; } = new FirebaseCrashlytics();

        /// <summary>Host hook: the exceptions recorded, with the custom keys set at the time.</summary>
        public List<(Java.Lang.Throwable Exception, IDictionary<string, string> Keys)> Reports { get; } = new List<(Java.Lang.Throwable, IDictionary<string, string>)>();

        public bool CollectionEnabled { get; private set; }

        public void SetCrashlyticsCollectionEnabled(bool enabled) { CollectionEnabled = enabled; }

        public void SendUnsentReports() { }

        public void SetCustomKey(string key, string value) { lock (_keys) _keys[key] = value; }
        public void SetCustomKey(string key, bool value) => SetCustomKey(key, value ? "true" : "false");
        public void SetCustomKey(string key, int value) => SetCustomKey(key, value.ToString(System.Globalization.CultureInfo.InvariantCulture));

        public void RecordException(Java.Lang.Throwable throwable)
        {
            lock (_keys) lock (Reports) Reports.Add((throwable, new Dictionary<string, string>(_keys)));
        }
    }
}

namespace Firebase.Iid
{
    public sealed class FirebaseInstanceId : Java.Lang.Object
    {
        private FirebaseInstanceId() { }

        public static FirebaseInstanceId Instance { get; } = new FirebaseInstanceId();

        /// <summary>The device's registration token (host hook: set it; one is made per run otherwise).</summary>
        public string Token { get; set; } = "host-" + Guid.NewGuid().ToString("N");
    }

    public class FirebaseInstanceIdService : Android.App.Service
    {
        public virtual void OnTokenRefresh() { }
    }
}

namespace Firebase.Messaging
{
    public class RemoteMessage : Java.Lang.Object
    {
        public RemoteMessage(IDictionary<string, string> data) { Data = data; }

        public IDictionary<string, string> Data { get; }
    }

    public class FirebaseMessagingService : Android.App.Service
    {
        public virtual void OnMessageReceived(RemoteMessage message) { }
    }
}
