/*
 * Adds an error message when the app appears to be installed on external storage (SD card), with a
 * button that opens this app's system details page. Detection first reads the ExternalStorage flag
 * from the package's ApplicationInfo and returns it directly. If the package lookup throws
 * NameNotFoundException, or on older versions, it guesses from the path of the private files
 * directory. An unknown path or any error there counts as internal storage.
 */
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Droid.Extensions;
using Microsoft.Maui.ApplicationModel;
using Android.Content.PM;

namespace BraneLin.Apps.Common.Droid.Messages;

/// <summary>
/// Application message checker for SD card installation.
/// </summary>
public class ApplicationMessageCheckerSDCardInstallation : ApplicationMessageCheckerBase
{
    private readonly ILocalizer _localizer;

    // SET
    public override string ApplicationMessageCheckerType => "SDCardInstallation";

    // SET
    protected override string AnalyticsEventCheckerType => "SDCardInstallation";

    /// <summary>
    /// Constructor.
    /// </summary>
    public ApplicationMessageCheckerSDCardInstallation(IAppAnalytics appAnalytics, IAppSettings appSettings, ILocalizer localizer, IExceptionHandler exceptionHandler) : base(appAnalytics, appSettings, exceptionHandler)
    {
        _localizer = localizer;
    }


    /// <inheritdoc />
    protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew)
    {
        // At most one message is added per call.
        if (isInstalledOnSdCard())
            messages.Add(new ApplicationMessage(_exceptionHandler, _appAnalytics, ApplicationMessageType.Error, _localizer.GetString("titleSDCard"), _localizer.GetString("textSDCard"), isNew, AnalyticsEventCheckerType,
                _localizer.GetString("btnAppSettings"), () =>
                {
                    gotoAppSettings();
                    return Task.CompletedTask;
                }));

        return Task.CompletedTask;
    }

    /// <summary>
    /// Goto application settings.
    /// </summary>
    private void gotoAppSettings()
    {
        var intent = new Android.Content.Intent();
        // The action opens a details page; the data URI below selects which app it shows.
        intent.SetAction("android.settings.APPLICATION_DETAILS_SETTINGS");

        // FromParts builds a package: URI for this app's package name; the null fragment adds
        // nothing.
        var uri = Android.Net.Uri.FromParts("package", Android.App.Application.Context.PackageName, null);
        intent.SetData(uri);

        // NewTask is needed because the application context, not an activity, starts the settings
        // page.
        intent.AddFlags(Android.Content.ActivityFlags.NewTask);

        Android.App.Application.Context.StartActivity(intent);
    }

    /// <summary>
    /// Check if application is installed on external storage (SD card).
    /// </summary>
    private bool isInstalledOnSdCard()
    {
        var context = Android.App.Application.Context;

        // When this check passes the flag decides the result; only NameNotFoundException falls
        // through to the path check.
        if (OperatingSystem.IsAndroidVersionAtLeast(8))
        {
            var packageManager = context.PackageManager;
            try
            {
                var packageInfo = packageManager!.GetPackageInfoExt(context.PackageName!);
                // Masking with ExternalStorage and comparing against it tests that single bit.
                return (packageInfo!.ApplicationInfo!.Flags & global::Android.Content.PM.ApplicationInfoFlags.ExternalStorage) == global::Android.Content.PM.ApplicationInfoFlags.ExternalStorage;
            }
            catch (global::Android.Content.PM.PackageManager.NameNotFoundException) { }
        }

        try
        {
            // FilesDir under /data/ means internal storage, while /mnt/ or /sdcard/ anywhere in
            // the path means external.
            string filesPath = context.FilesDir!.AbsolutePath;
            if (filesPath.StartsWith("/data/"))
                return false;
            if (filesPath.Contains("/mnt/") || filesPath.Contains("/sdcard/"))
                return true;
        }
        catch (Exception) { }

        // Any other path, or an exception while reading it, is treated as internal storage.
        return false;
    }
}
