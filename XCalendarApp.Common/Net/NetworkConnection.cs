using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Net
{
    /// <summary>
    /// NoAccess means no network at all; InternetAccess or higher counts as internet available.
    /// </summary>
    public static class NetworkConnection
    {
        /// <summary>
        /// Checks whether a network is available
        /// </summary>
        /// <exception cref="NoNetworkAvailableException">If no network is available</exception>
        public static void CheckNetworkAvailable()
        {
            if (XDependencyService.Get<IXNetworkConnectivity>().GetStatus() == XNetworkConnectivityStatus.NoAccess)
            {
                throw new NoNetworkAvailableException();
            }
        }

        public static bool IsInternetAvailable()
        {
            // Relies on XNetworkConnectivityStatus values being ordered by connectivity level.
            return XDependencyService.Get<IXNetworkConnectivity>().GetStatus() >= XNetworkConnectivityStatus.InternetAccess;
        }
    }

    public class NoInternetAvailableException : System.Exception
    {
        public NoInternetAvailableException() : base(Localizer.GetString("NoInternetAvailable"))
        {
        }
    }

    public class NoNetworkAvailableException : System.Exception
    {
        public NoNetworkAvailableException() : base(Localizer.GetString("NoNetworkAvailable"))
        {
        }
    }
}
