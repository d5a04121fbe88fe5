/*
 * Android settings dialog that hooks the accounts and options buttons in its layout to the
 * matching view model commands, and sends any exception raised during setup or a click to the
 * global fatal error handler.
 */
namespace XCalendarApp.Native.Droid.Dialogs.Settings
{
	using System;
	using System.Threading;
	using Android.OS;
	using Android.Views;
	using Android.Widget;
	using XCalendarApp.ApplicationControl.Data;
	using XCalendarApp.Common;
	using XCalendarApp.Common.ExceptionHandling;
	using XCalendarApp.Native.ViewModels.Dialogs.Settings;
	using XCalendarApp.Native.XGui.Gui;

	public class MainSettingsDialogFragment : DialogFragmentBase<MainSettingsDialogVM>
	{
		/// <summary>
		/// The layout resource, view model and semaphore all go to the base class; this class keeps
		/// no state of its own.
		/// </summary>
		public MainSettingsDialogFragment(MainSettingsDialogVM vm, SemaphoreSlim waitSemaphore) : base(Resource.Layout.main_settings_dialog, vm, true, waitSemaphore)
		{
		}

		/// <summary>
		/// This relies on this.layout already holding the dialog's view. A missing button id yields
		/// null, and the Click subscription then throws into the fatal handler.
		/// </summary>
		public override void OnCreateView()
		{
			try
			{
				var buttonAccounts = this.layout.FindViewById<Button>(Resource.Id.main_settings_dialog_btn_accounts);
				var buttonOptions = this.layout.FindViewById<Button>(Resource.Id.main_settings_dialog_btn_options);

				buttonAccounts.Click += this.BtnAccounts_Click;
				buttonOptions.Click += this.BtnOptions_Click;
			}
			catch (Exception e)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
			}
		}

		/// <summary>
		/// Each click only forwards to the view model, so the screen logic lives there.
		/// </summary>
		private void BtnAccounts_Click(object sender, EventArgs e)
		{
			try
			{
				this.ViewModel.OnAccountsCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}

		private void BtnOptions_Click(object sender, EventArgs e)
		{
			try
			{
				this.ViewModel.OnOptionsCommand();
			}
			catch (Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
	}
}
