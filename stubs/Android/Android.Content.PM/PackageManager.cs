// Stands in for Mono.Android's Android.Content.PM: the app's own package (version host-settable), the activities
// other apps offer (host table PackageManager.InstalledActivities), system features and permissions.
namespace Android.Content.PM
{
    [Flags]
    public enum ApplicationInfoFlags
    {
        ExternalStorage = 262144
    }

    [Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }

    public enum LaunchMode
    {
        SingleTask = 2
    }

    [Flags]
    public enum PackageInfoFlags : long
    {
        MatchDefaultOnly = 65536
    }

    public enum Permission
    {
        Denied = -1,
        Granted = 0
    }

    public class ApplicationInfo : Java.Lang.Object
    {
        internal static ApplicationInfo App { get; } = new ApplicationInfo();

        public ApplicationInfoFlags Flags { get; set; }
        /// <summary>
        /// A fixed uid, where Android assigns one to each installed app.
        /// </summary>
        public int Uid { get; set; } = 10123;
    }

    public class PackageInfo : Java.Lang.Object
    {
        public string PackageName { get; set; }
        public string VersionName { get; set; }
        public long LongVersionCode { get; set; }
        public ApplicationInfo ApplicationInfo { get; set; }
    }

    /// <summary>An activity some installed app offers for an action and URI schemes.</summary>
    public class ResolveInfo : Java.Lang.Object
    {
        public ResolveInfo(string label, string packageName, string className, string action, params string[] schemes)
        {
            Label = label;
            ComponentName = new ComponentName(null, className);
            PackageName = packageName;
            Action = action;
            Schemes = schemes;
        }

        public string Label { get; }
        public string PackageName { get; }
        public string Action { get; }
        public string[] Schemes { get; }
        internal ComponentName ComponentName { get; }

        public Java.Lang.ICharSequence LoadLabel(PackageManager pm) => new Java.Lang.String(Label);

        internal bool Matches(Intent intent) => intent.Action == Action && (Schemes.Length == 0 || Schemes.Contains(intent.Data?.Scheme));
    }

    public class PackageManager : Java.Lang.Object
    {
        internal static PackageManager App { get; } = new PackageManager();

        /// <summary>Host hook: the app's own package info (VersionName, LongVersionCode).</summary>
        public static PackageInfo AppPackage { get; } = new PackageInfo { VersionName = "1.0", LongVersionCode = 1, ApplicationInfo = ApplicationInfo.App };

        /// <summary>Host hook: the activities of other apps, first match wins.</summary>
        public static List<ResolveInfo> InstalledActivities { get; } = new List<ResolveInfo>();

        /// <summary>Host hook: the system features the device has.</summary>
        public static HashSet<string> SystemFeatures { get; } = new HashSet<string>();

        /// <summary>Host hook: the permissions granted to the app.</summary>
        public static HashSet<string> GrantedPermissions { get; } = new HashSet<string>();

        public PackageInfo GetPackageInfo(string packageName, PM.PackageInfoFlags flags)
        {
            // Only the app's own package is known, where Android answers for any installed
            // package.
            if (packageName != Context.AppPackageName) throw new NameNotFoundException(packageName);
            AppPackage.PackageName = packageName;
            return AppPackage;
        }

        public PackageInfo GetPackageInfo(string packageName, PackageInfoFlags flags) => GetPackageInfo(packageName, (PM.PackageInfoFlags)flags.Value);

        public bool HasSystemFeature(string name) => SystemFeatures.Contains(name);

        /// <summary>
        /// Flags are ignored and the first matching entry wins, where Android weighs intent
        /// filters, categories, hosts and MIME types, and may answer with its chooser when several
        /// apps match.
        /// </summary>
        public ResolveInfo ResolveActivity(Intent intent, PM.PackageInfoFlags flags)
        {
            lock (InstalledActivities) return InstalledActivities.FirstOrDefault(a => a.Matches(intent));
        }

        public ResolveInfo ResolveActivity(Intent intent, ResolveInfoFlags flags) => ResolveActivity(intent, (PM.PackageInfoFlags)flags.Value);

        public sealed class NameNotFoundException : Exception
        {
            public NameNotFoundException(string name) : base(name) { }
        }

        public sealed class PackageInfoFlags
        {
            private PackageInfoFlags(long value) { Value = value; }

            public long Value { get; }

            public static PackageInfoFlags Of(long value) => new PackageInfoFlags(value);
        }

        public sealed class ResolveInfoFlags
        {
            private ResolveInfoFlags(long value) { Value = value; }

            public long Value { get; }

            public static ResolveInfoFlags Of(long value) => new ResolveInfoFlags(value);
        }
    }
}
