/*
 * Opens an address in Waze through the platform app launcher: both methods pass the address
 * URL-encoded as q, and NavigateTo also adds navigate=yes to request directions rather than only
 * showing the place.
 */
using System.Net;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;

namespace XCalendarApp.Common.Locations
{
    public class LocationWaze
    {
        public static void NavigateTo(string location)
        {
            LaunchUrl("https://waze.com/ul?q=" + WebUtility.UrlEncode(location) + "&navigate=yes");
        }

        public static void ShowOnMap(string location)
        {
            LaunchUrl("https://waze.com/ul?q=" + WebUtility.UrlEncode(location));
        }

        private static void LaunchUrl(string url)
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl(url);
        }
    }
}
