/*
 * Opens a URL through the launcher service that XDependencyService resolves on each call.
 */
namespace XCalendarApp.Common.Web
{
    using XCalendarApp.Common.DependencyServices;
    using XCalendarApp.Common.Launching;

    public class WebBrowser
    {
        public static void OpenUrl(string url)
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl(url);
        }
    }
}
