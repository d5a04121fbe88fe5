/*
 * Routes crashes from three sources into GlobalExceptionHandler once Initialize is called: the
 * .NET app domain, the Android runtime and unobserved tasks. Two platform plugins are also
 * supplied. One shows a localized fatal-error dialog on the GUI thread, and its OK button closes
 * the app's activities. The other sends each error with its properties to App Center Crashes. The
 * dialog needs AlertContext to hold a live Activity.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Runtime;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.ExceptionHandling.Plugins;
using XCalendarApp.Common.Responsiveness;

namespace XCalendarApp.Common.Droid.ExceptionHandling
{
	public static class ApplicationExceptionHandling
	{
		/// <summary>
		/// Activity used to build the fatal dialog; while it is null, ShowAndExit shows nothing.
		/// </summary>
		public static Activity AlertContext;

		public static void Initialize()
		{
			AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
			AndroidEnvironment.UnhandledExceptionRaiser += AndroidEnvironment_UnhandledExceptionRaiser;
			TaskScheduler.UnobservedTaskException += GlobalExceptionHandler.HandleUnobservedTaskException;
		}
		private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
		{
			// An ExceptionObject that is not an Exception arrives here as null.
			GlobalExceptionHandler.HandleUnhandledException(sender, e.ExceptionObject as Exception);
		}
		private static void AndroidEnvironment_UnhandledExceptionRaiser(object sender, RaiseThrowableEventArgs e)
		{
			// Marking the exception handled before forwarding it tells the Android runtime it was
			// dealt with here rather than left unhandled.
			e.Handled = true;
			GlobalExceptionHandler.HandleUnhandledException(sender, e.Exception);
		}
	}
	public class ExceptionFatalDialogAndExitPlugin : ExceptionFatalDialogAndExitPluginBase
	{
		public override void ShowAndExit(string message)
		{
			ApplicationResponsiveness.RunAsyncOnGuiThreadNoWait(() =>
			{
				try
				{
					if (ApplicationExceptionHandling.AlertContext != null)
					{
						var restartMessage = message + " " + Common.Localization.Localizer.GetString("RestartApplicationHint");
						var title = Common.Localization.Localizer.GetString("Error");
						var positiveButton = "OK";

						var alert = new AlertDialog.Builder(ApplicationExceptionHandling.AlertContext).Create();
						alert.SetTitle(title);
						alert.SetMessage(restartMessage);
						alert.SetButton(positiveButton, (c, ev) =>
						{
							ApplicationExceptionHandling.AlertContext.FinishAffinity();
						});
						alert.Show();
					}
				}
				catch (Exception)
				{
				}
			});
		}
	}
	public class MSAppCenterExceptionLoggingPlugin : MSAppCenterExceptionLoggingPluginBase
	{
		protected override void handle(Exception exception, System.Collections.Generic.Dictionary<string, string> properties)
		{
			Microsoft.AppCenter.Crashes.Crashes.TrackError(exception, properties);
		}
	}
}
