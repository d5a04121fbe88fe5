/*
 * Adds a default-type application message when the app appears to be installed on external
 * storage, with a link to the app's system details page. The package's ExternalStorage flag
 * decides on API levels above 7. A guess from the files directory path is used only on older
 * levels or when the package lookup fails.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Localization;
using XCalendarApp.Common.Messages;

namespace XCalendarApp.Common.Droid.Messages
{
	public class ApplicationMessageCheckerSDCardInstallation : ApplicationMessageCheckerBase
	{
		public override string ApplicationMessageCheckerType => "SDCardInstallation";
		protected override AnalyticsEventAction AnalyticsEventCheckerType => AnalyticsEventAction.ApplicationMessageSDCardInstallation;
		protected override Task AddMessages(List<IApplicationMessage> messages, bool isNew)
		{
			if (isInstalledOnSdCard())
			{
				messages.Add(new ApplicationMessage(
					type: ApplicationMessageType.Default,
					title: Localizer.GetString("titleSDCard"),
					message: Localizer.GetString("textSDCard"),
					isNew: isNew,
					analyticsEvent: AnalyticsEventCheckerType,
					linkText: Localizer.GetString("btnAppSettings"),
					linkClick: () =>
					{
						gotoAppSettings();
						return Task.CompletedTask;
					}
					));
			}

			// continue processing other checkers
			return Task.CompletedTask;
		}
		private void gotoAppSettings()
		{
			Intent intent = new Intent();
			intent.SetAction(Android.Provider.Settings.ActionApplicationDetailsSettings);
			// FromParts builds a package: URI naming this app, which the details settings screen
			// needs.
			Android.Net.Uri uri = Android.Net.Uri.FromParts("package", Android.App.Application.Context.PackageName, null);
			intent.SetData(uri);
			intent.AddFlags(ActivityFlags.NewTask);
			Android.App.Application.Context.StartActivity(intent);
		}
		private bool isInstalledOnSdCard()
		{
			Context context = Android.App.Application.Context;

			if ((int)Build.VERSION.SdkInt > 7)
			{
				PackageManager pm = context.PackageManager;
				try
				{
					var pi = pm.GetPackageInfo(context.PackageName, 0);
					{
						// Once package info is found the flag alone decides, and the path check
						// below is not reached.
						if ((pi.ApplicationInfo.Flags & ApplicationInfoFlags.ExternalStorage) == ApplicationInfoFlags.ExternalStorage)
						{
							return true;
						}
						else
						{
							return false;
						}
					}
				}
				catch (PackageManager.NameNotFoundException)
				{
				}
			}

			try
			{
				string filesDir = context.FilesDir.AbsolutePath;
				// Path guess: '/data/user/0/app/files' gives false and '/mnt/asec/app/files' gives
				// true; any other path, or an error reading it, gives false.
				if (filesDir.StartsWith("/data/"))
				{
					return false;
				}
				else if (filesDir.Contains("/mnt/") || filesDir.Contains("/sdcard/"))
				{
					return true;
				}
			}
			catch (Exception)
			{
			}
			return false;
		}
	}
}
