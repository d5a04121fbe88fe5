/*
 * Registers the Android implementation of each shared platform service with the common dependency
 * container. DefineServices overrides a hook from XDependencyServiceBase, and each AddSingleton
 * call pairs an interface with a factory lambda. Because factories are passed rather than
 * instances, no service object is constructed inside this method itself.
 */
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Droid.Diagnostics;
using XCalendarApp.Common.Files;
using XCalendarApp.Common.Net;
using XCalendarApp.Common.Platform;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Responsiveness;
using XCalendarApp.Common.Analytics;
using Plugin.Settings.Abstractions;
using XCalendarApp.Common.Timezones;
using XCalendarApp.Common.Clipboard;
using XCalendarApp.Common.Timers;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.ApplicationThemes;
using XCalendarApp.Common.Emojis;
using XCalendarApp.Common.Logging;
using Plugin.GoogleAnalytics;
using system = Plugin.Settings.XSettings;
using XCalendarApp.Common.Droid.Files;
using XCalendarApp.Common.Droid.Net;
using XCalendarApp.Common.Droid.Platform;
using XCalendarApp.Common.Droid.Localization;
using XCalendarApp.Common.Droid.Launching;
using XCalendarApp.Common.Droid.Responsiveness;
using XCalendarApp.Common.Droid.Timezones;
using XCalendarApp.Common.Droid.Clipboard;
using XCalendarApp.Common.Droid.Timers;
using XCalendarApp.Common.Droid.Locations;
using XCalendarApp.Common.Droid.ApplicationThemes;
using XCalendarApp.Common.Droid.Emojis;
using XCalendarApp.Common.Droid.Logging;
using Plugin.Settings;

namespace XCalendarApp.Common.Droid.DependencyServices
{
    public class XDependencyService : XDependencyServiceBase
    {
        protected override void DefineServices()
        {
            AddSingleton<IXDiagnostics>(() => new XDiagnostics());
            // Init runs inside the factory, so the logger is initialized before it is handed out,
            // whenever the factory is invoked.
            AddSingleton<IXLogger>(() => {
                    var logger = new XLogger();
                    logger.Init();
                    return logger;
            });
            AddSingleton<IXFileHelper>(() => new XFileHelper());
            AddSingleton<IXHttpClientHandlerFactory>(() => new XHttpClientHandlerFactory());
            AddSingleton<IXDeviceInfo>(() => new XDeviceInfo());
            AddSingleton<IXNetworkConnectivity>(() => new XNetworkConnectivity());
            AddSingleton<IXLocalization>(() => new XLocalization());
            AddSingleton<IXAppLauncher>(() => new XAppLauncher());
            AddSingleton<IXApplicationResponsiveness>(() => new XApplicationResponsiveness());
            // Analytics is built around the plugin's shared GoogleAnalytics.Current instance, with
            // a tracking id and an app name passed as fixed strings.
            AddSingleton<IXGoogleAnalytics>(() => new XGoogleAnalytics(GoogleAnalytics.Current, "UA-00000000-0", "XDallaLin Android"));
            // 'system' is a using alias for Plugin.Settings.XSettings, not the System namespace,
            // and it supplies the IXSettings implementation.
            AddSingleton<IXSettings>(() => new system());
            AddSingleton<IXTimeZoneHelper>(() => new XTimeZoneHelper());
            AddSingleton<IXClipboardHelper>(() => new XClipboardHelper());
            // Each interface is registered once here, so the base class sees exactly one factory
            // per service type.
            AddSingleton<IXTimers>(() => new XTimers());
            AddSingleton<IXLocation>(() => new XLocation());
            AddSingleton<IXApplicationThemes>(() => new XApplicationThemes());
            AddSingleton<IXEmojiSupport>(() => new XEmojiSupport());
        }
    }
}
