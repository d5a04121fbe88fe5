/*
 * Adds a default-type application message when notifications are off or set below default
 * importance. Its link opens the app's notification settings through the IXAppLauncher service.
 * Returns a completed task either way.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Launching;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Messages;

namespace XCalendarApp.Common.Droid.Messages
{
	public class ApplicationMessageCheckerNotificationsDisabled : ApplicationMessageCheckerBase
	{
		public override string ApplicationMessageCheckerType => "NotificationsDisabled";
		protected override AnalyticsEventAction AnalyticsEventCheckerType => AnalyticsEventAction.ApplicationMessageNotificationsDisabled;
		protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew)
		{
			if (isNotificationSoundDisabled())
			{
				messages.Add(new ApplicationMessage(
					type: ApplicationMessageType.Default,
					title: Localizer.GetString("titleNotificationsDisabled"),
					message: Localizer.GetString("textNotificationsDisabled"),
					isNew: isNew,
					analyticsEvent: AnalyticsEventCheckerType,
					linkText: Localizer.GetString("btnNotificationSettings"),
					linkClick: () =>
					{
						gotoNotificationSettings();
						return Task.CompletedTask;
					}
					));
			}

			// continue processing other checkers
			return Task.CompletedTask;
		}
		private void gotoNotificationSettings()
		{
			var appLauncher = XDependencyService.Get<IXAppLauncher>();
			appLauncher.OpenNotificationSettings();
		}
		private bool isNotificationSoundDisabled()
		{
			// Only API level 24 (N) and later are checked; older devices never get the message.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.N)
			{
				var notificationManager = (NotificationManager)Android.App.Application.Context.GetSystemService(Android.App.Application.NotificationService);

				// Are notifications enabled?
				if (!notificationManager.AreNotificationsEnabled())
				{
					return true;
				}
				// Are notifications heads-up?
				var channelImportance = notificationManager.Importance;
				// None (0), Min (1) and Low (2) fall in [None, Default) and return true, while
				// Default (3) and above return false; Unspecified (-1000) lies below None and also
				// returns false.
				return channelImportance >= NotificationImportance.None && channelImportance < NotificationImportance.Default;
			}

			return false;
		}
	}
}
