/*
 * Backs the dialog shown after an account has been created, which offers three ways forward: add
 * another account, set up colors, or close. Its static label properties ask Localizer for their
 * text on every read. Each command runs inside a try/catch that passes any exception to
 * GlobalExceptionHandler.HandleUnexpectedErrorFatal. The back command calls CloseAllDialogs
 * directly, without that wrapper.
 */
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data;
using XCalendarApp.Native.ViewModels.Dialogs.Settings;
using XCalendarApp.Native.ViewModels.Dialogs.Startup;
using BraneLin.Licenses;
namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
	public class AccountAddedDialogVM : DialogVMBase
	{
		private ICalendarAccount account;
		/// <summary>
		/// Resolved once in the constructor and read only by OnSetupColorsCommand to decide which
		/// dialog that command opens.
		/// </summary>
		private readonly IPremiumLicenseService _premiumLicenseService;
		/// <summary>
		/// Each get runs a fresh Localizer lookup, so the text reflects the localization in effect
		/// when the view reads it.
		/// </summary>
		public static string LabelAccountAddedText
		{
			get
			{
				return Localizer.GetString("AccountAddedText");
			}
		}
		public static string LabelAccountAddedWhatNextText
		{
			get
			{
				return Localizer.GetString("AccountAddedWhatNextText");
			}
		}
		public static string ButtonSetupColorsText
		{
			get
			{
				return Localizer.GetString("btnSetupColors");
			}
		}
		public static string ButtonAddOtherAccountText
		{
			get
			{
				return Localizer.GetString("btnAddOtherAccount");
			}
		}
		public AccountAddedDialogVM(ICalendarAccount account)
		{
			this.account = account;
			Title = Localizer.GetString("AccountAddedDialogTitle");
			_premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
		}
		public void OnAddOtherAccountCommand()
		{
			try
			{
				Show(new ChooseAccountDialogVM());
			}
			catch (System.Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
		public void OnSetupColorsCommand()
		{
			try
			{
				// Color settings are reached only when IsPremiumLicensePurchaseNeeded returns
				// false. Otherwise the purchase dialog opens in their place.
				if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
				{
					Show(new PurchasePremiumDialogVM());
				}
				else
				{
					Show(new ColorSettingsDialogVM());
				}
			}
			catch (System.Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
		public void OnCloseCommand()
		{
			try
			{
				// Close and back both call CloseAllDialogs, so the whole dialog chain is
				// dismissed, not just this dialog.
				CloseAllDialogs();
			}
			catch (System.Exception ex)
			{
				GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
			}
		}
		public override void OnBackCommand()
		{
			CloseAllDialogs();
		}
	}
}
