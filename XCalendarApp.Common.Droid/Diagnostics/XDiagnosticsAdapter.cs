using BraneLin.Apps.Common.Platform;
using XCalendarApp.Common.Diagnostics;

namespace XCalendarApp.Common.Droid.Diagnostics
{
	/// <summary>
	/// The diagnostics queries of the calendar code, answered by the platform's device info.
	/// </summary>
	public class XDiagnosticsAdapter : IXDiagnostics
	{
		private readonly IDeviceInfo _deviceInfo;

		public XDiagnosticsAdapter(IDeviceInfo deviceInfo)
		{
			_deviceInfo = deviceInfo;
		}

		public string GetOsVersion()
		{
			return _deviceInfo.GetOsVersion();
		}

		public string GetApplicationVersion()
		{
			return _deviceInfo.GetApplicationVersion();
		}

		public string GetDefaultBrowser()
		{
			return _deviceInfo.GetDefaultBrowser();
		}

		public string GetXamarinVersion()
		{
			return _deviceInfo.GetDotNetVersion();
		}
	}
}
