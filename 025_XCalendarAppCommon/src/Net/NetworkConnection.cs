using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Net
{
    /// <summary>
    /// NotReachable means no network at all; Limited or higher counts as internet available.
    /// </summary>
    public static class NetworkConnection
    {
        /// <summary>
        /// Checks whether a network is available
        /// </summary>
        /// <exception cref="NoNetworkAvailableException">If no network is available</exception>
        public static void CheckNetworkAvailable()
        {
            if (XDependencyService.Handler.Get<IXNetworkConnectivity>().GetStatus() == NetworkStatus.NotReachable)
            {
                throw new NoNetworkAvailableException();
            }
        }

        public static bool IsInternetAvailable()
        {
            // Relies on NetworkStatus values being ordered by connectivity level.
            return XDependencyService.Handler.Get<IXNetworkConnectivity>().GetStatus() >= NetworkStatus.Limited;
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
