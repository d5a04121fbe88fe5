/*
 * Forwards each launcher call unchanged to the injected IAppLauncher, passing the arguments as
 * given and returning its task from ShareIcs.
 */
using System.Threading.Tasks;
using BraneLin.Apps.Common.Launching;
using XCalendarApp.Common.Launching;

namespace XCalendarApp.Common.Droid.Launching
{
	/// <summary>
	/// The calendar code's launcher (maps links, mail, web pages) served by the platform's app launcher.
	/// </summary>
	public class XAppLauncherAdapter : IXAppLauncher
	{
		private readonly IAppLauncher _appLauncher;

		/// <summary>
		/// The service container supplies appLauncher when it builds this adapter, which is
		/// registered as the singleton for IXAppLauncher.
		/// </summary>
		public XAppLauncherAdapter(IAppLauncher appLauncher)
		{
			_appLauncher = appLauncher;
		}

		public void OpenUrl(string url)
		{
			_appLauncher.OpenUrl(url);
		}

		public void OpenMailApp(string to, string subject, string body = "")
		{
			_appLauncher.OpenMailApp(to, subject, body);
		}

		public void OpenStoreReview()
		{
			_appLauncher.OpenStoreReview();
		}

		public void ShareLink(string title, string link)
		{
			_appLauncher.ShareLink(title, link);
		}

		/// <summary>
		/// The platform's task is returned without being awaited, so the caller sees its completion
		/// and any exception it throws.
		/// </summary>
		public Task ShareIcs(string filename, byte[] data)
		{
			return _appLauncher.ShareIcs(filename, data);
		}

		public void OpenNotificationSettings()
		{
			_appLauncher.OpenNotificationSettings();
		}
	}
}
