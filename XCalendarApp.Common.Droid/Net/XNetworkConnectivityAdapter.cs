using BraneLin.Apps.Common.Net.Connectivity;
using XCalendarApp.Common.Net;

namespace XCalendarApp.Common.Droid.Net
{
	/// <summary>
	/// The network state for XCalendarApp.Common NetworkConnection, read from the platform's network connectivity.
	/// </summary>
	public class XNetworkConnectivityAdapter : IXNetworkConnectivity
	{
		private readonly INetworkConnectivity _networkConnectivity;

		public XNetworkConnectivityAdapter(INetworkConnectivity networkConnectivity)
		{
			_networkConnectivity = networkConnectivity;
		}

		public XNetworkConnectivityStatus GetStatus()
		{
			// Both enums have the same values (NoAccess = 0, InternetAccess = 2).
			return (XNetworkConnectivityStatus)_networkConnectivity.GetStatus();
		}
	}
}
