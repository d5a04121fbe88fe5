/*
 * Adds a warning message, with a button, to the application message list when Android applies
 * battery optimization to this app. The base checker calls AddMessages, which asks
 * isBatteryOptimizationEnabled and adds one Warning only when it returns true. The button action
 * runs askIgnoreBatteryOptimization, which opens the system request screen for this package. The
 * localizer supplies title, text and button label by key.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using BraneLin.Apps.Common.Analytics;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Localization;
using BraneLin.Apps.Common.Messages;
using BraneLin.Apps.Common.Settings;

namespace BraneLin.Apps.Common.Droid.Messages
{
	public class ApplicationMessageCheckerBatteryOptimization : ApplicationMessageCheckerBase
	{
		private readonly ILocalizer _localizer;

		public override string ApplicationMessageCheckerType => "BatteryOptimization"; // Key must never change from public attribute

		protected override string AnalyticsEventCheckerType => "BatteryOptimization"; // Key must never change from public attribute for analytics

		public ApplicationMessageCheckerBatteryOptimization(IAppAnalytics appAnalytics, IAppSettings appSettings, ILocalizer localizer, IExceptionHandler exceptionHandler) :
			base(appAnalytics, appSettings, exceptionHandler)
		{
			_localizer = localizer;
		}

		protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew) // must overwrite
		{
			// When optimization is off or the check cannot run, nothing is added, so the list
			// stays unchanged and no message shows.
			if (isBatteryOptimizationEnabled())
			{
				messages.Add(new ApplicationMessage(
					_exceptionHandler,
					_appAnalytics,
					ApplicationMessageType.Warning,
					_localizer.GetString("titleBatteryOptimization"),
					_localizer.GetString("textBatteryOptimization"),
					isNew,
					this.AnalyticsEventCheckerType,
					_localizer.GetString("btnChangeBatteryOptimization"),
					() =>
					{
						askIgnoreBatteryOptimization();

						return Task.CompletedTask;
					}
				));
			}

			return Task.CompletedTask;
		}

		private void askIgnoreBatteryOptimization()
		{
			var context = global::Android.App.Application.Context;
			// The request screen targets one app, named by the "package:" URI below. The NewTask
			// flag is needed because the activity is started from the application context, not
			// from an activity.
			var intent = new global::Android.Content.Intent(
				global::Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
			intent.SetData(global::Android.Net.Uri.Parse("package:" + context.PackageName));
			intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);

			Android.App.Application.Context.StartActivity(intent);
		}

		private bool isBatteryOptimizationEnabled()
		{
			if (OperatingSystem.IsAndroidVersionAtLeast(23)) // Battery Optimization only available from API23+
			{
				var context = Application.Context;
				string packageName = context.PackageName;
				var powerManager = (Android.OS.PowerManager)context.GetSystemService(Context.PowerService);
				if (powerManager != null)
				{
					// Returns true only when the power manager reports that this package is not on
					// the ignore list. Below API 23, or with no power manager, the method returns
					// false.
					if (!powerManager.IsIgnoringBatteryOptimizations(packageName))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
