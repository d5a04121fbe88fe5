/*
 * Reports whether the device has no network access or has internet access.
 */
namespace BraneLin.Apps.Common.Net.Types;

public enum NetworkConnectivityStatus
{
	NoAccess = 0,

	InternetAccess = 2,
}
