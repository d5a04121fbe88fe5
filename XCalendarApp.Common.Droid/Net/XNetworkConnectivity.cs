/*
 * Reports Connected or Offline from the active network's transports; a missing
 * ConnectivityManager, no active network or no capabilities all mean Offline.
 */
using Android.Net;
using XCalendarApp.Common.Net;

namespace XCalendarApp.Common.Droid.Net
{
	public class XNetworkConnectivity : IXNetworkConnectivity
	{
		public XNetworkConnectivityStatus GetStatus()
		{
			// ActiveNetwork needs API level 23 or later.
			var connectivityManager = (ConnectivityManager)Android.App.Application.Context.ApplicationContext.GetSystemService(Android.App.Application.ConnectivityService);
			var activeConnection = connectivityManager?.ActiveNetwork;
			if (activeConnection == null)
			{
				return XNetworkConnectivityStatus.Offline;
			}

			var networkCapabilities = connectivityManager.GetNetworkCapabilities(activeConnection);
			if (networkCapabilities == null)
			{
				return XNetworkConnectivityStatus.Offline;
			}

			// Only these transports count, so a network reporting only Bluetooth is Offline;
			// capabilities such as validated internet access are not checked.
			if (networkCapabilities.HasTransport(TransportType.Cellular)
				|| networkCapabilities.HasTransport(TransportType.Ethernet)
				|| networkCapabilities.HasTransport(TransportType.Wifi)
				|| networkCapabilities.HasTransport(TransportType.Lowpan)
				|| networkCapabilities.HasTransport(TransportType.Vpn)
				|| networkCapabilities.HasTransport(TransportType.WifiAware)
			)
			{
				return XNetworkConnectivityStatus.Connected;
			}

			return XNetworkConnectivityStatus.Offline;
		}

	}
}
