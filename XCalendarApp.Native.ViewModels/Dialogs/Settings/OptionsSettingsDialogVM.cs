/*
 * Options menu dialog that maps each command to a new settings sub-dialog through Show. Theming,
 * colors and widget options first ask the premium license service and open the purchase dialog if
 * a purchase is needed. Back closes every open dialog, not just this one.
 */
using System.Text;
using BraneLin.Licenses;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;

namespace XCalendarApp.Native.ViewModels.Dialogs.Settings
{
	public class OptionsSettingsDialogVM : DialogVMBase
	{
		/// <summary>
		/// Resolved once in the constructor and reused by the three premium-gated commands.
		/// </summary>
		private readonly IPremiumLicenseService _premiumLicenseService;

		public OptionsSettingsDialogVM()
		{
			Title = Localizer.GetString("Options");

			_premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
		}

		public void OnThemingCommand()
		{
			// If a purchase is needed, the purchase dialog opens and the theme dialog is never
			// created.
			if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
			{
				Show(new PurchasePremiumDialogVM());
				return;
			}

			Show(new ThemeSettingsDialogVM());
		}

		public void OnSetupColorsCommand()
		{
			if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
			{
				Show(new PurchasePremiumDialogVM());
				return;
			}

			Show(new ColorSettingsDialogVM());
		}

		public void OnRemindersCommand()
		{
			Show(new RemindersSettingsDialogVM());
		}

		public void OnViewOptionsCommand()
		{
			Show(new ViewOptionsSettingsDialogVM());
		}

		public void OnSyncOptionsCommand()
		{
			Show(new SyncOptionsSettingsDialogVM());
		}

		public void OnSecurityOptionsCommand()
		{
			Show(new SecurityOptionsSettingsDialogVM());
		}

		public void OnTimeZoneOptionsCommand()
		{
			Show(new TimeZoneOptionsSettingsDialogVM());
		}

		public void OnAppointmentOptionsCommand()
		{
			Show(new AppointmentOptionsSettingsDialogVM());
		}

		public void OnWidgetOptionsCommand()
		{
			if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
			{
				Show(new PurchasePremiumDialogVM());
				return;
			}

			Show(new WidgetSettingsDialogVM());
		}

		public void OnEmojiOptionsCommand()
		{
			// Passes true for showEnable, so the emoji dialog shows its enable switch.
			Show(new EmojiSettingsDialogVM(true));
		}

		public void OnAccountSettingsCommand()
		{
			Show(new AccountSettingsDialogVM());
		}

		public override void OnBackCommand()
		{
			// Unlike the sub-dialogs, which call CloseDialog, back here closes the whole dialog
			// stack.
			CloseAllDialogs();
		}
	}
}
