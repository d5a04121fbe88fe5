/*
 * Drives the dialog shown after an account is added, offering to add another account, to set up
 * calendar colors, or to close. The color setup goes through a premium license check first, and
 * both closing and going back dismiss the whole dialog stack rather than just this dialog.
 */
using System;
using System.Text;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Licenses;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Dialogs.License;
using PrideTia.Apps.ViewModels.Interfaces;

namespace XCalendarApp.ViewModels.Dialogs.Accounts;

public class AccountAddedDialogVM : DialogVMBase
{
	private readonly XCalendarApp.Model.Data.ICalendarAccount account;
	private readonly IPremiumLicenseService _premiumLicenseService;

	/// <summary>
	/// Label texts are fetched from the localizer on every read rather than cached.
	/// </summary>
	public static string LabelAccountAddedText
	{
		get { return Localizer.GetString("AccountAddedText"); }
	}

	public static string LabelAccountAddedWhatNextText
	{
		get { return Localizer.GetString("AccountAddedWhatNextText"); }
	}

	public static string ButtonSetupColorsText
	{
		get { return Localizer.GetString("btnSetupColors"); }
	}

	public static string ButtonAddOtherAccountText
	{
		get { return Localizer.GetString("btnAddOtherAccount"); }
	}


	public AccountAddedDialogVM(XCalendarApp.Model.Data.ICalendarAccount account)
	{
		this.account = account;
		Title = Localizer.GetString("AccountAddedDialogTitle");
		_premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
	}

	public async void OnAddOtherAccountCommand()
	{
		try
		{
			// The account choice dialog is created asynchronously and then shown on top of this
			// one.
			var vm = await ChooseAccountDialogVM.Create();
			Show(vm);
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	public void OnSetupColorsCommand()
	{
		try
		{
			// Users who still need the premium license get the purchase dialog instead of the
			// color settings.
			if (_premiumLicenseService.IsPremiumLicensePurchaseNeeded())
			{
				var vm = new PurchasePremiumDialogVM();
				Show(vm);
			}
			else
			{
				Show(new XCalendarApp.ViewModels.Dialogs.Settings.ColorSettingsDialogVM());
			}
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	public void OnCloseCommand()
	{
		try
		{
			CloseAllDialogs();
		}
		catch (Exception ex)
		{
			GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
		}
	}

	public override void OnBackCommand()
	{
		CloseAllDialogs();
	}

}
