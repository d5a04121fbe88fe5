/*
 * Declares a query for the device's current network connectivity status.
 */
using BraneLin.Apps.Common.Net.Types;

namespace BraneLin.Apps.Common.Net.Connectivity;

public interface INetworkConnectivity
{
	NetworkConnectivityStatus GetStatus();
}
