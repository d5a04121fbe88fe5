using BraneLin.Apps.Common.Droid;
using Microsoft.Extensions.DependencyInjection;
using PrideTia.Apps.EventStore;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.Droid.Analytics;
using XCalendarApp.Common.Droid.Diagnostics;
using XCalendarApp.Common.Droid.EventStore;
using XCalendarApp.Common.Droid.Launching;
using XCalendarApp.Common.Droid.Logging;
using XCalendarApp.Common.Droid.Net;
using XCalendarApp.Common.Droid.Timezones;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Locations;
using XCalendarApp.Common.Logging;
using XCalendarApp.Common.Net;
using XCalendarApp.Common.Timezones;

namespace XCalendarApp.Common.Droid
{
	public static class Ext
	{
		/// <summary>
		/// The Android platform services (BraneLin.Apps.Common.Droid) plus the calendar's own: the time zone helper, the maps
		/// integration, the One Task event store, and the XCalendarApp.Common IX* services the calendar code still
		/// resolves, each served by the matching BraneLin.Apps.Common.Droid service.
		/// </summary>
		public static IServiceCollection AddCalendarCommonDroidServices(this IServiceCollection services)
		{
			services.AddCommonDroidServices(Resource.Boolean.is_large);

			services.AddSingleton<IXTimeZoneHelper, XTimeZoneHelper>();
			services.AddSingleton<ILocation, Location>();
			services.AddSingleton<IEventStoreLocator, XEventStoreLocator>();

			services.AddSingleton<IXLogger, XLoggerAdapter>();
			services.AddSingleton<IXNetworkConnectivity, XNetworkConnectivityAdapter>();
			services.AddSingleton<IXDiagnostics, XDiagnosticsAdapter>();
			services.AddSingleton<IXAppLauncher, XAppLauncherAdapter>();
			services.AddSingleton<IXGoogleAnalytics, XGoogleAnalyticsAdapter>();

			return services;
		}
	}
}
