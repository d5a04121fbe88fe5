/*
 * Debug settings dialog that mirrors view model state into its controls. Two switches start at
 * ViewModel.LoggingOn and ViewModel.DebugOn and write each toggle straight back. Culture and time
 * zone are shown as subtitles, and two buttons open the log file view and the color test view
 * through view model commands. Every handler catches exceptions and passes them to the global
 * fatal handler.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Dialogs.Debug;
using Android.Views;

namespace PrideTia.Apps.Native.Droid.Dialogs.Debug
{
	public class DebugSettingsDialogFragment : DialogFragmentBase<DebugSettingsDialogVM>
	{
		public DebugSettingsDialogFragment ()
			: base (Resource.Layout.DialogDebugSettings)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var btnViewLogfile = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnViewLogfile);
				// The test colors button is not kept in a variable; only its Click handler is
				// attached.
				layout.FindViewById<Android.Widget.Button> (Resource.Id.btnViewTestColors).Click += BtnViewTestColors_Click;
				var lblCulture = layout.FindViewById<TitleBlock> (Resource.Id.culture);
				var lblTimeZone = layout.FindViewById<TitleBlock> (Resource.Id.timezone);

				btnViewLogfile.Click += BtnViewLogfile_Click;

				var chkLogging = layout.FindViewById<Android.Widget.Switch>(Resource.Id.chkLogging);
				// The initial state is assigned before CheckedChange is subscribed, so setting it
				// here does not echo back into ViewModel.LoggingOn.
				chkLogging.Checked = ViewModel.LoggingOn;
				chkLogging.CheckedChange += ChkLogging_CheckedChange;

				var chkDebug = layout.FindViewById<Android.Widget.Switch> (Resource.Id.chkDebug);
				// Same order as for logging: the state is set first and the handler subscribed
				// after, so only user toggles reach ViewModel.DebugOn.
				chkDebug.Checked = ViewModel.DebugOn;
				chkDebug.CheckedChange += ChkDebug_CheckedChange;

				lblCulture.SubTitle = ViewModel.Culture;
				lblTimeZone.SubTitle = ViewModel.TimeZone;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}

		}

		private void ChkLogging_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
		{
			try
			{
				// e.IsChecked carries the new switch state, so turning the switch off sets
				// LoggingOn to false.
				ViewModel.LoggingOn = e.IsChecked;
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void ChkDebug_CheckedChange(object sender, Android.Widget.CompoundButton.CheckedChangeEventArgs e)
		{
			try
			{
				// Writes the toggled value directly; no other control here reads DebugOn again.
				ViewModel.DebugOn = e.IsChecked;
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnViewLogfile_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnViewLogfileCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnViewTestColors_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnTestColorsCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
