/*
 * Opens an address in Google Maps through the platform app launcher: NavigateTo uses the
 * directions endpoint with the address as destination, and ShowOnMap uses the search endpoint with
 * it as query, URL-encoding the text first.
 */
using System.Net;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;

namespace XCalendarApp.Common.Locations
{
    public class LocationGoogle
    {
        public static void NavigateTo(string location)
        {
            LaunchUrl("https://www.google.com/maps/dir/?api=1&destination=" + WebUtility.UrlEncode(location));
        }

        public static void ShowOnMap(string location)
        {
            LaunchUrl("https://www.google.com/maps/search/?api=1&query=" + WebUtility.UrlEncode(location));
        }

        private static void LaunchUrl(string url)
        {
            XDependencyService.Get<IXAppLauncher>().OpenUrl(url);
        }
    }
}
