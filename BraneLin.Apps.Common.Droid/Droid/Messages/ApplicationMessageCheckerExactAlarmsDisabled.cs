/*
 * Adds a warning message when the app may not schedule exact alarms, with a button that opens the
 * system screen for granting that permission. AddMessages, called through the base checker, uses
 * isExactAlarmsDisabled to decide and adds at most one Warning. The button action calls
 * gotoExactAlarmsSettings. Both helpers return false or do nothing below API 31, so on older
 * versions the message never appears.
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
	public class ApplicationMessageCheckerExactAlarmsDisabled : ApplicationMessageCheckerBase
	{
		private readonly ILocalizer _localizer;

		public override string ApplicationMessageCheckerType => "ExactAlarmsDisabled"; // Key must never change from public attribute

		protected override string AnalyticsEventCheckerType => "ExactAlarmsDisabled"; // Key must never change from public attribute for analytics

		public ApplicationMessageCheckerExactAlarmsDisabled(IAppAnalytics appAnalytics, IAppSettings appSettings, ILocalizer localizer, IExceptionHandler exceptionHandler) :
			base(appAnalytics, appSettings, exceptionHandler)
		{
			_localizer = localizer;
		}

		protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew) // must overwrite
		{
			if (isExactAlarmsDisabled())
			{
				messages.Add(new ApplicationMessage(
					_exceptionHandler,
					_appAnalytics,
					ApplicationMessageType.Warning,
					_localizer.GetString("titleExactAlarmsDisabled"),
					_localizer.GetString("textExactAlarmsDisabled"),
					isNew,
					this.AnalyticsEventCheckerType,
					_localizer.GetString("btnExactAlarmsSettings"),
					() =>
					{
						gotoExactAlarmsSettings();

						return Task.CompletedTask;
					}
				));
			}

			return Task.CompletedTask;
		}

		private void gotoExactAlarmsSettings()
		{
			if (OperatingSystem.IsAndroidVersionAtLeast(31)) // Gotoexactalarms settings only available from API31+
			{
				// No package URI is set on this intent. NewTask is needed because the start goes
				// through the application context.
				var intent = new global::Android.Content.Intent(
					global::Android.Provider.Settings.ActionRequestScheduleExactAlarm);
				intent.AddFlags(global::Android.Content.ActivityFlags.NewTask);

				Android.App.Application.Context.StartActivity(intent);
			}
		}

		private bool isExactAlarmsDisabled()
		{
			if (OperatingSystem.IsAndroidVersionAtLeast(31)) // Gotoexactalarms settings only available from API31+
			{
				// The pattern match fails when the service is missing or is not an AlarmManager,
				// and the method then reports exact alarms as enabled. True comes only from
				// CanScheduleExactAlarms returning false.
				if (Android.App.Application.Context.GetSystemService(Context.AlarmService) is AlarmManager manager)
				{
					if (!manager.CanScheduleExactAlarms())
					{
						return true;
					}
				}
			}

			return false;
		}
	}
}
