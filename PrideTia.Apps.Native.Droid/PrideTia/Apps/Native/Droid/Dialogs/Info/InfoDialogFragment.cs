/*
 * Info menu dialog with five buttons: about, contact, download, licenses and debug. Each tap is
 * forwarded to the matching view model command. The licenses button's visibility is derived from
 * the view model's ShowLicensesCommand, and its handler is attached either way. Each handler
 * catches exceptions and passes them to the global fatal error handler.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Controls;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Info;
using Android.Views;
using BraneLin.Apps.UI.Droid.Util;

namespace PrideTia.Apps.Native.Droid.Dialogs.Info
{
	public class InfoDialogFragment : DialogFragmentBase<InfoDialogVM>
	{
		public InfoDialogFragment ()
			: base (Resource.Layout.DialogInfoSettings)
		{
		}

		public override void OnCreateView()
		{
			try
			{
				var btnAbout = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnAbout);
				var btnContact = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnContact);
				var btnDownload = layout.FindViewById<Android.Widget.Button> (Resource.Id.btnDownload);
				var btnLicenses = layout.FindViewById<Android.Widget.Button>(Resource.Id.btnLicenses);
				var btnDebug = layout.FindViewById<Android.Widget.Button>(Resource.Id.btnDebug);

				// The Visibility is produced from ShowLicensesCommand by the ToVisibility
				// extension, and it is set before the handlers below are attached. A hidden button
				// keeps its Click handler but cannot be tapped.
				btnLicenses.Visibility = ViewModel.ShowLicensesCommand.ToVisibility();

				btnAbout.Click += BtnAbout_Click;
				btnContact.Click += BtnContact_Click;
				btnDownload.Click += BtnDownload_Click;
				btnLicenses.Click += BtnLicenses_Click;
				// Unlike licenses, the debug button's visibility is not changed here and comes
				// only from the layout.
				btnDebug.Click += BtnDebug_Click;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}

		}

		private void BtnAbout_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnAboutCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnDownload_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnDownloadCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnContact_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnContactUsCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnLicenses_Click(object sender, EventArgs e)
		{
			try
			{
				// Reached only when the licenses button is visible and tapped.
				ViewModel.OnLicensesCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
		
		private void BtnDebug_Click(object sender, EventArgs e)
		{
			try
			{
				ViewModel.OnDebugCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
		
	}
}
