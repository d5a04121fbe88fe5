/*
 * Android startup controller that plugs platform pieces into the shared calendar lifecycle. Its
 * overrides register common and Android services (background sync, badges, push, widgets,
 * reminders, licensing, in-app billing and startup messages) in the dependency container, then add
 * exception plugins and battery, storage and notification message checkers. A static constructor
 * installs one instance as the shared base singleton, and the typed Instance property reads it
 * back by cast. Other overrides apply the stored theme and, from API level 33, ask for
 * notification permission through a dialog.
 */
using System;
using System.Threading.Tasks;
using Android;
using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Firebase.Iid;
using Firebase.Messaging;
using Microsoft.Extensions.DependencyInjection;
using Plugin.InAppBilling;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.ExceptionHandling.Plugins;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Platform;
using BraneLin.Apps.Common.ApplicationThemes;
using BraneLin.Apps.Common.Droid.ExceptionHandling;
using BraneLin.Apps.Common.Droid.Messages;
using BraneLin.Licenses;
using BraneLin.StartupMessage;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.Model;
using PrideTia.Apps.ViewModels.Interfaces;
using PrideTia.Apps.Native.Droid;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs;
using XCalendarApp.Common;
using XCalendarApp.Common.Settings;
using XCalendarApp.ApplicationControl.BackgroundTasks.Interfaces;
using XCalendarApp.Common.CalendarPushNotifications;
using XCalendarApp.Common.Droid;
using XCalendarApp.Model;
using XCalendarApp.Native.Droid.BackgroundTasks;
using XCalendarApp.Native.Droid.Badge;
using XCalendarApp.Native.Droid.ReminderNotifications;
using XCalendarApp.Native.Droid.Widgets;
using XCalendarApp.ViewModels;
using XCalendarApp.ApplicationControl.BackgroundTasks;
using System.Globalization;
using XCalendarApp.Native.Droid.PushNotifications;
using Xamarin.Essentials;
using Android.Content;
using Android.Graphics;
using BraneLin.Apps.Common.Droid;
using Android.Util;

namespace XCalendarApp.Native.Droid
{
	public class DroidAppLifeCycleController : CalendarAppLifecycleController
	{
		private const string StartupMessageUrl = "https://config.example/startup_message_config_android.json";
		private const string LicenseConfigUrl = "https://config.example/license_config_android.json";
		private const string LicenseConfigContent = "\r\n{\r\n  \"LanguageConfigurations\": [\r\n    {\r\n      \"Language\": \"nl\",\r\n      \"LicensingFrom\": \"2020-01-01T00:00:00\"\r\n    },\r\n    {\r\n      \"Language\": \"*\",\r\n      \"LicensingFrom\": \"2099-01-01T00:00:00\"\r\n    }\r\n  ]\r\n}";
		private const string LicenseStoreAppId = "STORE_APP_ID_PLACEHOLDER";
		/// <summary>
		/// Returned by ApplicationGuid, and static so every instance reports the same identifier.
		/// </summary>
		private static readonly Guid AppGuid = new Guid("b14baa15-8e5f-4fe7-97a5-1d5eb3f91d5c");

		/// <summary>
		/// Runs once, before the first access to any static member of this type, so reading
		/// Instance below finds the shared slot holding this controller unless other code replaces
		/// it.
		/// </summary>
		static DroidAppLifeCycleController()
		{
			PrideTiaAppLifecycleController.Instance = new DroidAppLifeCycleController();
		}

		/// <summary>
		/// Hides the base Instance with a typed view of the same object; the cast throws if the
		/// shared slot holds a different controller type.
		/// </summary>
		public static new DroidAppLifeCycleController Instance
		{
			get { return (DroidAppLifeCycleController)PrideTiaAppLifecycleController.Instance; }
		}

		public DroidAppLifeCycleController() : base(false)
		{
		}

		protected override Guid ApplicationGuid => AppGuid;

		protected override OSType OsType => OSType.Android;

		protected override string AnalyticsConfigCacheDirPath => Android.App.Application.Context.CacheDir.AbsolutePath;

		/// <summary>
		/// The locale step runs first, then the common calendar services and after them their
		/// Android additions are registered.
		/// </summary>
		protected override void ConfigurePlatformCommonServices(IServiceCollection services)
		{
			InitThaiCalendarCrashFix();
			services.AddCalendarCommonServices();
			services.AddCalendarCommonDroidServices();
		}

		protected override void ConfigurePlatformApplicationServices(IServiceCollection services)
		{
			services.AddSingleton<IXBackgroundSyncTaskScheduler, XBackgroundSyncTaskScheduler>();
			services.AddSingleton<IXBadgeManager, XBadgeManager>();
			services.AddSingleton<IXPushNotifications, XPushNotifications>();
			services.AddSingleton<IXWidgetScheduler, XWidgetScheduler>();
			services.AddSingleton<IXReminderNotificationScheduler, XReminderNotificationScheduler>();
			services.AddSingleton<INavigationManager, NavigationManager>();
			services.AddSingleton<IXBackgroundTaskRunner, XBackgroundTaskRunner>();
			// Licensing gets the remote config address, the inline JSON with per-language entries
			// where "*" matches any other language, and the store app id.
			services.AddBraneLinLicenseServices(LicenseConfigUrl, LicenseConfigContent, LicenseStoreAppId);
			services.AddSingleton<Plugin.InAppBilling.IInAppBilling, Plugin.InAppBilling.InAppBillingImplementation>();

			services.AddSingleton<IMainActivityAccessor, MainActivityAccessor>();
			services.AddSingleton<IResourceDefinitions, ResourceDefinitions>();
			services.AddPrideTiaDroidGui();

			//Startup Message
			services.AddStartupMessage(StartupMessageUrl);

		}

		protected override void ConfigureErrorHandling(IServiceCollection services)
		{
			// Default plugins are added first, then the logging and fatal-dialog plugins; the
			// container returns several registrations of one interface in this order. Initialize
			// is called only after all of them are in the collection.
			services.AddDefaultExceptionPlugins();

			// Add exception log plugins
			services.AddSingleton<IExceptionHandlerPlugin, MSAppCenterExceptionLoggingPlugin>()
						.AddSingleton<IExceptionHandlerPlugin, ExceptionFatalDialogAndExitPlugin>();

			ApplicationExceptionHandling.Initialize();
		}

		/// <summary>
		/// Each checker is a separate transient registration of the same interface, so resolving
		/// them as a list creates a new instance of all three each time.
		/// </summary>
		protected override void ConfigureApplicationMessages(IServiceCollection services)
		{
			// Startup Messages
			services.AddTransient<IApplicationMessageChecker, ApplicationMessageCheckerBatteryOptimization>();
			services.AddTransient<IApplicationMessageChecker, ApplicationMessageCheckerSDCardInstallation>();
			services.AddTransient<IApplicationMessageChecker, ApplicationMessageCheckerNotificationsDisabled>();
		}

		/// <summary>
		/// Every theme type is applied through the theme service.
		/// </summary>
		protected override void InitializeApplicationTheme()
		{
			var themeType = XCalendarApp.ViewModels.Themes.ThemeController.Instance.ApplicationThemeType;

			// The theme service is looked up when this runs, so it must already be registered.
			XDependencyService.Get<IApplicationThemes>().SetTheme(themeType);

		}

		/// <summary>
		/// Constructs a ThaiBuddhistCalendar only when the Java default locale's string form starts
		/// with "th", such as "th_TH"; for any other locale it does nothing.
		/// </summary>
		private static void InitThaiCalendarCrashFix()
		{
			if (Java.Util.Locale.Default.ToString().StartsWith("th"))
			{
				// https://bugzilla.xamarin.com/show_bug.cgi?id=59013
				var cal = new System.Globalization.ThaiBuddhistCalendar();
			}
		}

		protected override async Task CheckAllowNotificationsDialog()
		{
			// Below API level 33 there is no runtime notification permission, so nothing is shown.
			if ((int)Android.OS.Build.VERSION.SdkInt >= 33)
			{
				if (AndroidX.Core.Content.ContextCompat.CheckSelfPermission(Android.App.Application.Context, Manifest.Permission.PostNotifications) != Android.Content.PM.Permission.Granted)
				{
					// The flag is set before the dialog is awaited, so while it stays true the
					// dialog isn't shown again, even if showing fails or another call arrives
					// while it is open.
					if (!_applicationInfo.AllowNotificationsRequested)
					{
						_applicationInfo.AllowNotificationsRequested = true;
						var dialogViewModel = new AllowNotificationsDialogVM();
						await _navigationManager.ShowAndWait(dialogViewModel);
					}
				}
			}
		}

	}

}
