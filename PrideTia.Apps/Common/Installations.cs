/*
 * Reports whether each of two other apps is reachable, by asking the launcher service whether its
 * open-app URI from XUri can be opened.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Launching;

namespace PrideTia.Apps.Common;

public static class Installations
{
    public static Task<bool> IsDallaLinInstalled() =>
        XDependencyService.Get<IAppLauncher>().CanOpenUrl(XUri.CreateOpenCalendarAppUri().ToString());

    public static Task<bool> IsOneTaskInstalled() =>
        XDependencyService.Get<IAppLauncher>().CanOpenUrl(XUri.CreateOpenTaskAppUri().ToString());
}
