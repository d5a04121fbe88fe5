/*
 * Reports whether the device has internet access; NoAccess is zero and InternetAccess is 2.
 */
using XCalendarApp.Common.DependencyServices;

namespace XCalendarApp.Common.Net
{
  public enum XNetworkConnectivityStatus
  {
    NoAccess = 0,
    InternetAccess = 0x0002,
  }

  public interface IXNetworkConnectivity
  {
    XNetworkConnectivityStatus GetStatus();
  }
}
