/*
 * Registers the Android implementations of the common platform services in a dependency injection
 * container and returns the same collection so calls can be chained. Every registration is a
 * singleton, so each interface gets one instance, built when it is first resolved. This supplies
 * IDeviceInfo, which the shared analytics client factory needs.
 */
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.Droid.Analytics;
using BraneLin.Apps.Common.Droid.ApplicationThemes;
using BraneLin.Apps.Common.Droid.Clipboard;
using BraneLin.Apps.Common.Droid.Emojis;
using BraneLin.Apps.Common.Droid.Files;
using BraneLin.Apps.Common.Droid.Haptics;
using BraneLin.Apps.Common.Droid.Launching;
using BraneLin.Apps.Common.Droid.Localization;
using BraneLin.Apps.Common.Droid.Logging;
using BraneLin.Apps.Common.Droid.Net;
using BraneLin.Apps.Common.Droid.Net.Connectivity;
using BraneLin.Apps.Common.Droid.Platform;
using BraneLin.Apps.Common.Droid.Settings;
using BraneLin.Apps.Common.Droid.Threading;
using BraneLin.Apps.Common.Droid.Timers;
using BraneLin.Apps.Common.Droid.Timezones;
using BraneLin.Apps.Common.Emojis;
using BraneLin.Apps.Common.Files;
using BraneLin.Apps.Common.Haptics;
using BraneLin.Apps.Common.Launching;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Logging;
using BraneLin.Apps.Common.Net.Connectivity;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Threading;
using BraneLin.Apps.Common.Timers;
using BraneLin.Apps.Common.Timezones;
using Microsoft.Extensions.DependencyInjection;

namespace BraneLin.Apps.Common.Droid
{
	public static class Ext
	{
		public static IServiceCollection AddCommonDroidServices(this IServiceCollection services, int isLargeResourceId)
		{
			services.AddSingleton<ILogWriter, LogWriter>();
			services.AddSingleton<IFileHelper, XFileHelper>();
			services.AddSingleton<IHttpMessageHandlerFactory, XHttpMessageHandlerFactory>();
			// A factory lambda is used because XDeviceInfo needs the resource id, which the
			// container cannot supply. The lambda captures isLargeResourceId until the first
			// resolve.
			services.AddSingleton<IDeviceInfo>(_ => new XDeviceInfo(isLargeResourceId));
			services.AddSingleton<ILocalization, XLocalization>();
			services.AddSingleton<IAppLauncher, XAppLauncher>();
			services.AddSingleton<IMainThread, XMainThread>();
			services.AddSingleton<IAppSettings, AppSettings>();
			services.AddSingleton<IClipboardHelper, XClipboardHelper>();
			services.AddSingleton<ITimers, XTimers>();
			services.AddSingleton<IApplicationThemes, XApplicationThemes>();
			services.AddSingleton<IEmojiSupport, XEmojiSupport>();
			services.AddSingleton<ITimeZoneService, TimeZoneService>();
			// AddCommonServices also registers IAppAnalytics. A single resolve returns the last
			// registration, so the call order of the two extension methods decides which analytics
			// implementation is used.
			services.AddSingleton<IAppAnalytics, GoogleAppAnalytics>();
			services.AddSingleton<IHapticFeedback, HapticFeedback>();
			services.AddSingleton<ISecureSettings, Settings.SecureSettings>();
			services.AddSingleton<INetworkConnectivity, NetworkConnectivity>();

			return services;
		}
	}
}
