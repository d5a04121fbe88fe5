// Stands in for Mono.Android's Android.OS.Build: the device the host pretends to be (settable by the host).
namespace Android.OS
{
    public enum BuildVersionCodes
    {
        JellyBean = 16,
        Lollipop = 21,
        M = 23,
        N = 24,
        Tiramisu = 33,
        UpsideDownCake = 34
    }

    public static class Build
    {
        public static string Device { get; set; } = "host";
        public static string Manufacturer { get; set; } = "Host";
        public static string Model { get; set; } = "Android host";

        public static class VERSION
        {
            public static BuildVersionCodes SdkInt { get; set; } = BuildVersionCodes.UpsideDownCake;
            public static string Release { get; set; } = "14";
            public static string Codename { get; set; } = "REL";
        }
    }

    public static class SystemClock
    {
        private static readonly System.Diagnostics.Stopwatch _sinceBoot = System.Diagnostics.Stopwatch.StartNew();

        /// <summary>Milliseconds since the host started (Android: since boot).</summary>
        public static long ElapsedRealtime() => _sinceBoot.ElapsedMilliseconds;
    }
}
