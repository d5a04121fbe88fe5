/*
 * Adds a default-type application message while the app is not exempt from Android battery
 * optimization, and its link asks the system to exempt the app. The check runs synchronously. It
 * returns a completed task whether or not a message was added, so other checkers go on.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Messages;

namespace XCalendarApp.Common.Droid.Messages
{
	public class ApplicationMessageCheckerBatteryOptimization : ApplicationMessageCheckerBase
	{
		public override string ApplicationMessageCheckerType => "BatteryOptimization";
		protected override AnalyticsEventAction AnalyticsEventCheckerType => AnalyticsEventAction.ApplicationMessageBatteryOptimization;
		protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew)
		{
			if (isBatteryOptimizationEnabled())
			{
				messages.Add(new ApplicationMessage(
					type: ApplicationMessageType.Default,
					title: Localizer.GetString("titleBatteryOptimization"),
					message: Localizer.GetString("textBatteryOptimization"),
					isNew: isNew,
					analyticsEvent: AnalyticsEventCheckerType,
					linkText: Localizer.GetString("btnChangeBatteryOptimization"),
					linkClick: () =>
					{
						askIgnoreBatteryOptimization();
						return Task.CompletedTask;
					}
					));
			}

			// continue processing other checkers
			return Task.CompletedTask;
		}
		private void askIgnoreBatteryOptimization()
		{
			var context = Android.App.Application.Context;
			// This action opens a system prompt for one package, the one named by the package:
			// data URI.
			var intent = new Intent(Android.Provider.Settings.ActionRequestIgnoreBatteryOptimizations);
			intent.SetData(Android.Net.Uri.Parse("package:" + context.PackageName));
			intent.AddFlags(ActivityFlags.NewTask);
			Android.App.Application.Context.StartActivity(intent);
		}
		private bool isBatteryOptimizationEnabled()
		{
			// Below API level 23 (M) there is no per-app exemption to query, so the method answers
			// false; a null PowerManager also gives false.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.M)
			{
				var context = Android.App.Application.Context;
				var pkg = context.PackageName;
				var pm = (PowerManager)context.GetSystemService(Context.PowerService);
				if (pm != null)
				{
					// Not ignoring optimizations means optimization applies to the app, which is
					// the case that produces the message.
					if (!pm.IsIgnoringBatteryOptimizations(pkg))
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
