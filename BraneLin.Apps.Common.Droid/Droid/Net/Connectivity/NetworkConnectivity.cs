/*
 * Maps MAUI network access to the app's two-state status. Only NetworkAccess.None becomes
 * NoAccess; Unknown, Internet and every other value, such as Local or ConstrainedInternet, count
 * as internet access.
 */
using BraneLin.Apps.Common.Extensions;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.Types;
using Microsoft.Maui.Networking;

namespace BraneLin.Apps.Common.Droid.Net.Connectivity
{
	class NetworkConnectivity : INetworkConnectivity
	{
		public NetworkConnectivityStatus GetStatus()
		{
			var networkAccess = Microsoft.Maui.Networking.Connectivity.Current.NetworkAccess;

			switch (networkAccess)
			{
				case NetworkAccess.None:
					return NetworkConnectivityStatus.NoAccess;
				case NetworkAccess.Unknown:
				case NetworkAccess.Internet:
				default:
					return NetworkConnectivityStatus.InternetAccess;
			}
		}
	}
}
