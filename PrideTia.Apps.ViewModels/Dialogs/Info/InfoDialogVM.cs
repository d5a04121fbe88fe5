/*
 * Hub dialog that opens the About, Contact Us, license-state and debug dialogs as children, and
 * sends the download URL to the launcher. The flag controlling the licenses entry comes from
 * DebugSettings.
 */
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using PrideTia.Apps.Model.Settings;
using PrideTia.Apps.ViewModels.Dialogs.Debug;
using PrideTia.Apps.ViewModels.Dialogs.License;

namespace PrideTia.Apps.ViewModels.Dialogs.Info;

public class InfoDialogVM : DialogVMBase
{
    private readonly IApplicationInfo _applicationInfo;
    private readonly IAppLauncher _launcher;
    private readonly DebugSettings _debugSettings;

    public InfoDialogVM()
    {
        _applicationInfo =
            XDependencyService.Get<IApplicationInfo>();
        _launcher = XDependencyService.Get<IAppLauncher>();
        _debugSettings = XDependencyService.Get<DebugSettings>();
        Title = Localizer.GetString("titleInfo");
    }

    public void OnAboutCommand()
    {
        Show(new AboutDialogVM());
    }

    public void OnContactUsCommand()
    {
        Show(new ContactUsDialogVM());
    }

    public void OnDownloadCommand()
    {
        _launcher.OpenUrl(_applicationInfo.DownloadUrl);
    }

    /// <summary>
    /// Not cached: it reads DebugIsOn on every access, the same setting that
    /// DebugSettingsDialogVM's DebugOn toggle writes.
    /// </summary>
    public bool ShowLicensesCommand => _debugSettings.DebugIsOn;

    public void OnLicensesCommand()
    {
        Show(new MultiPlatformLicenseStateDialogVM());
    }

    public void OnDebugCommand()
    {
        Show(new DebugSettingsDialogVM());
    }
}
