/*
 * Collects the About dialog's display values once in the constructor, from the device and
 * application info services. It opens the website or privacy policy URL through the app launcher.
 */
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Platform;

namespace PrideTia.Apps.ViewModels.Dialogs.Info;

public class AboutDialogVM : DialogVMBase
{
    private readonly IAppLauncher _appLauncher;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IDeviceInfo _deviceInfo;

    /// <summary>
    /// Computed on each read, so the upper year is always the current year.
    /// </summary>
    public string CopyrightDate => $"© 2015-{DateTime.Today.Year}";

    public string OsVersion { get; }

    public string ApplicationVersion { get; }

    public string DotNetVersion { get; }

    public string WebsiteUrlLabel { get; }

    public AboutDialogVM()
    {
        _appLauncher = XDependencyService.Get<IAppLauncher>();
        _applicationInfo = XDependencyService.Get<IApplicationInfo>();
        _deviceInfo = XDependencyService.Get<IDeviceInfo>();
        Title = Localizer.GetString("titleAbout");
        OsVersion = _deviceInfo.GetOsVersion();
        ApplicationVersion = _deviceInfo.GetApplicationVersion();
        DotNetVersion = _deviceInfo.GetDotNetVersion();
        WebsiteUrlLabel = _applicationInfo.WebsiteUrl.Replace("https://", "");
    }

    public async void OnWebsiteCommand()
    {
        await _appLauncher.OpenUrl(_applicationInfo.WebsiteUrl);
    }

    public async void OnPrivacyPolicyCommand()
    {
        await _appLauncher.OpenUrl(_applicationInfo.PrivacyPolicyUrl);
    }
}
