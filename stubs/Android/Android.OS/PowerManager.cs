// Stands in for Mono.Android's Android.OS.PowerManager: the screen state and battery-optimization exemption are
// host-settable; wake locks record that they were taken.
namespace Android.OS
{
    [Flags]
    public enum WakeLockFlags
    {
        Partial = 1,
        ScreenBright = 10,
        AcquireCausesWakeup = 268435456
    }

    public class PowerManager : Java.Lang.Object
    {
        /// <summary>Host hook: whether the screen is on.</summary>
        public bool IsInteractive { get; set; } = true;

        /// <summary>Host hook: the packages exempt from battery optimization.</summary>
        public HashSet<string> IgnoringBatteryOptimizations { get; } = new HashSet<string>();

        /// <summary>Host hook: every wake lock created.</summary>
        public List<WakeLock> WakeLocks { get; } = new List<WakeLock>();

        public bool IsIgnoringBatteryOptimizations(string packageName) => IgnoringBatteryOptimizations.Contains(packageName);

        public WakeLock NewWakeLock(WakeLockFlags levelAndFlags, string tag)
        {
            var wakeLock = new WakeLock(levelAndFlags, tag);
            lock (WakeLocks) WakeLocks.Add(wakeLock);
            return wakeLock;
        }

        public class WakeLock : Java.Lang.Object
        {
            internal WakeLock(WakeLockFlags flags, string tag) { Flags = flags; Tag = tag; }

            public WakeLockFlags Flags { get; }
            public string Tag { get; }
            public DateTime HeldUntil { get; private set; }
            /// <summary>Host hook: whether the lock is held now.</summary>
            public bool IsHeld => DateTime.UtcNow < HeldUntil;

            public void Acquire(long timeout) { HeldUntil = DateTime.UtcNow.AddMilliseconds(timeout); }
        }
    }
}
