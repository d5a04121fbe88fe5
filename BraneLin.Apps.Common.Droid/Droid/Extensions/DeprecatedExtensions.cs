using Android.Content;
using Android.Content.PM;
using Android.OS;

namespace BraneLin.Apps.Common.Droid.Extensions;

/// <summary>
/// Wrapper for Android API functions that have been deprecated in SDK 33.
/// </summary>
public static class DeprecatedExtensions
{
    /// <summary>
    /// Returns information about a package, available since API Level 1.
    /// In SDK 33 or higher api is used.
    /// </summary>
    public static PackageInfo? GetPackageInfoExt(this PackageManager packageManager, string packageName)
    {
        // From API 33 the int-flag overload is deprecated, so the PackageInfoFlags overload is
        // used; both ask for no extra info.
        if (OperatingSystem.IsAndroidVersionAtLeast(33))
            return packageManager.GetPackageInfo(packageName, PackageManager.PackageInfoFlags.Of(0L));
        return packageManager.GetPackageInfo(packageName, 0);
    }
}
