/*
 * Contact dialog offering FAQ and feedback links through the app launcher, plus a prefilled
 * support mail. OnMailCommand puts the application name and platform in the subject. The body
 * starts with three blank lines for the user's own text, then a dashed block of diagnostics: OS
 * version, app version, UI culture, time zone and, if the device reports one, the default browser.
 * The finished message goes to the mail app, addressed to the support address.
 */
using System.Globalization;
using BraneLin.Apps.Common.Apps;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Platform;

namespace PrideTia.Apps.ViewModels.Dialogs.Info;

public class ContactUsDialogVM : DialogVMBase
{
    private readonly IAppLauncher _appLauncher;
    private readonly IApplicationInfo _applicationInfo;
    private readonly IDeviceInfo _deviceInfo;

    public ContactUsDialogVM()
    {
        _appLauncher = XDependencyService.Get<IAppLauncher>();
        _applicationInfo = XDependencyService.Get<IApplicationInfo>();
        _deviceInfo = XDependencyService.Get<IDeviceInfo>();
        Title = Localizer.GetString("ContactUs");
    }

    public async void OnFAQCommand()
    {
        await _appLauncher.OpenUrl(_applicationInfo.FaqUrl);
    }

    public async void OnFeedbackCommand()
    {
        await _appLauncher.OpenUrl(_applicationInfo.FeedbackUrl);
    }

    public void OnMailCommand()
    {
        string subject;
        // Any OS type not listed here throws, so a new platform
        // needs its own case before the mail button works on it.
        switch (_deviceInfo.GetOSType())
        {
            // For example, with application name X on Android the subject reads "X Android support
            // question".
            case OSType.Android:
                subject = _applicationInfo.ApplicationName + " Android support question";
                break;

            case OSType.iOS:
                subject = _applicationInfo.ApplicationName + " iOS support question";
                break;

            case OSType.MacOS:
                subject = _applicationInfo.ApplicationName + " macOS support question";
                break;

            case OSType.Windows:
                subject = _applicationInfo.ApplicationName + " Windows support question";
                break;

            default:
                throw new NotImplementedException();
        }

        var to = _applicationInfo.SupportEMailAddress;
        var os = _deviceInfo.GetOsVersion();
        var appversion = _deviceInfo.GetApplicationVersion();
        var defaultBrowser = _deviceInfo.GetDefaultBrowser();

        // The three leading line breaks leave room above the dashed separator. The marker line
        // asks the user to keep the details below it.
        var body = Environment.NewLine + Environment.NewLine + Environment.NewLine + "------" + Environment.NewLine + "Please leave text below for support" + Environment.NewLine + "------" + Environment.NewLine + "Os = " + os + Environment.NewLine + "AppVersion = " + appversion + Environment.NewLine + "Culture = " + CultureInfo.CurrentUICulture.Name + Environment.NewLine + "Timezone = " + _deviceInfo.GetTimeZoneId() + Environment.NewLine;
        // A null browser omits the line entirely instead of printing an empty value.
        if (defaultBrowser != null)
        {
            body = body + "Default browser = " + defaultBrowser + Environment.NewLine;
        }
        _appLauncher.OpenMailApp(to, subject, body);
    }
}
