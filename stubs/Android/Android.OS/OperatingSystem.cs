// Stands in for .NET for Android's System.OperatingSystem version check: on Android, IsAndroidVersionAtLeast compares
// the device's API level. Declared in the global namespace so that the app's calls reach it before System's (which
// answers false on this host); it answers from Build.VERSION.SdkInt, the device the host pretends to be.
public static class OperatingSystem
{
    public static bool IsAndroidVersionAtLeast(int major, int minor = 0, int build = 0, int revision = 0) =>
        (int)Android.OS.Build.VERSION.SdkInt >= major;
}
