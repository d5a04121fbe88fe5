/*
 * Opens an address in Apple's maps through the platform app launcher: NavigateTo asks for
 * directions to it via daddr, and ShowOnMap searches for it via q; the text is URL-encoded, so
 * "Main St 1" becomes "Main+St+1".
 */
using System.Net;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;

namespace XCalendarApp.Common.Locations
{
    public class LocationApple
    {
        public static void NavigateTo(string location)
        {
            LaunchUrl("http://maps.apple.com/?daddr=" + WebUtility.UrlEncode(location));
        }

        public static void ShowOnMap(string location)
        {
            LaunchUrl("http://maps.apple.com/?q=" + WebUtility.UrlEncode(location));
        }

        private static void LaunchUrl(string url)
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl(url);
        }
    }
}
