/*
 * Maps the Xamarin.Essentials network-access state onto the app's two-value
 * NetworkConnectivityStatus.
 */
using BraneLin.Apps.Common.Net.Types;
using Xamarin.Essentials;

namespace BraneLin.Apps.Common.Net.Connectivity
{
    internal class NetworkConnectivity : INetworkConnectivity
    {
        public NetworkConnectivityStatus GetStatus()
        {
            switch (Xamarin.Essentials.Connectivity.NetworkAccess)
            {
                // Only a definite None reports NoAccess. Unknown, ConstrainedInternet, Local and
                // any value not listed here all fall through to InternetAccess.
                default:
                case NetworkAccess.Internet:
                case NetworkAccess.ConstrainedInternet:
                case NetworkAccess.Unknown:
                    return NetworkConnectivityStatus.InternetAccess;
                case NetworkAccess.None:
                    return NetworkConnectivityStatus.NoAccess;
            }
        }
    }
}
