using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Net.Exceptions;
using BraneLin.Apps.Common.Net.Types;

namespace BraneLin.Apps.Common.Net.Connectivity;

public static class NetworkConnection
{
    /// <summary>
    /// Throws only for NoAccess. Any other status passes.
    /// </summary>
    public static void CheckNetworkAvailable()
    {
        var networkConnectivity = XDependencyService.Get<INetworkConnectivity>();
        var networkStatus = networkConnectivity.GetStatus();

        if (networkStatus == NetworkConnectivityStatus.NoAccess)
        {
            throw new NoNetworkAvailableException();
        }
    }

    public static bool IsInternetAvailable()
    {
        var networkConnectivity = XDependencyService.Get<INetworkConnectivity>();
        var networkStatus = networkConnectivity.GetStatus();

        // This relies on the enum order: every status from InternetAccess upward counts as internet.
        return (networkStatus >= NetworkConnectivityStatus.InternetAccess);
    }
}
