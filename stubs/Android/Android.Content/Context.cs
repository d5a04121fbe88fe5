// Stands in for Mono.Android's Android.Content.Context/ContextWrapper: one application-wide state (resources,
// package, files folder, system services) shared by every context. Host hooks: Context.StartedActivities and
// Context.SentBroadcasts record what the app started/sent; Context.DataDirectory sets where FilesDir lives.
using Android.Content.PM;
using Android.Content.Res;
using Android.Util;

namespace Android.Content
{
    public abstract class Context : Java.Lang.Object
    {
        public const string AlarmService = "alarm";
        public const string ClipboardService = "clipboard";
        public const string InputMethodService = "input_method";
        public const string NotificationService = "notification";
        public const string PowerService = "power";

        private static readonly Dictionary<string, Java.Lang.Object> _services = new Dictionary<string, Java.Lang.Object>();

        /// <summary>Host hook: the intents given to StartActivity, in order.</summary>
        public static List<Intent> StartedActivities { get; } = new List<Intent>();

        /// <summary>Host hook: the intents given to SendBroadcast, in order.</summary>
        public static List<Intent> SentBroadcasts { get; } = new List<Intent>();

        /// <summary>Host hook: the app's data folder (FilesDir and CacheDir are its "files" and "cache" subfolders).</summary>
        public static string DataDirectory { get; set; } = System.IO.Path.Combine(System.IO.Path.GetTempPath(), "android-host", "data");

        /// <summary>Host hook: the package name (the manifest's package).</summary>
        public static string AppPackageName { get; set; } = "biz.branelin.dallalin";

        protected Context() { }

        protected Context(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public virtual Resources Resources => Resources.App;

        public virtual Context ApplicationContext => Android.App.Application.Context;

        public virtual string PackageName => AppPackageName;

        public virtual ApplicationInfo ApplicationInfo => ApplicationInfo.App;

        public virtual PackageManager PackageManager => PackageManager.App;

        public virtual ContentResolver ContentResolver => ContentResolver.App;

        public virtual Resources.Theme Theme => Resources.App.AppTheme;

        public Java.IO.File FilesDir => Folder("files");

        private static Java.IO.File Folder(string name)
        {
            var path = System.IO.Path.Combine(DataDirectory, name);
            Directory.CreateDirectory(path);
            return new Java.IO.File(path);
        }

        public Java.IO.File CacheDir => Folder("cache");

        public string GetString(int resId) => Resources.GetString(resId);

        /// <summary>The application-wide system services (created on first use).</summary>
        public Java.Lang.Object GetSystemService(string name)
        {
            lock (_services)
            {
                if (_services.TryGetValue(name, out var service)) return service;
                service = name switch
                {
                    AlarmService => new Android.App.AlarmManager(),
                    ClipboardService => new ClipboardManager(),
                    InputMethodService => new Android.Views.InputMethods.InputMethodManager(),
                    NotificationService => new Android.App.NotificationManager(),
                    PowerService => new Android.OS.PowerManager(),
                    _ => null
                };
                if (service != null) _services[name] = service;
                return service;
            }
        }

        public virtual void StartActivity(Intent intent)
        {
            lock (StartedActivities) StartedActivities.Add(intent);
        }

        public virtual void SendBroadcast(Intent intent)
        {
            lock (SentBroadcasts) SentBroadcasts.Add(intent);
        }

        public TypedArray ObtainStyledAttributes(IAttributeSet set, int[] attrs, int defStyleAttr, int defStyleRes) => new TypedArray(Resources, set, attrs);
    }

    public class ContextWrapper : Context
    {
        public ContextWrapper() { }

        protected ContextWrapper(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
