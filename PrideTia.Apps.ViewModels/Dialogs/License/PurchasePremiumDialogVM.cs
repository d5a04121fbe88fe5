/*
 * Backs the premium purchase dialog on top of IPremiumLicenseService. Load appends the product
 * price to the button label, shows the button, and, if a payment is pending, checks whether it has
 * been paid. The purchase and restore commands close the dialog on success and otherwise explain
 * the outcome in AlertText. Exceptions are logged and their message is shown in AlertText.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using BraneLin.Apps.Common;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Licenses;

namespace PrideTia.Apps.ViewModels.Dialogs.License;

public class PurchasePremiumDialogVM : DialogVMBase
{
	private readonly IPremiumLicenseService _premiumLicenseService;

	private bool _buttonLabelGoPremiumVisible;
	public bool ButtonGoPremiumVisible
	{
		get => _buttonLabelGoPremiumVisible;
		set => SetProperty(ref _buttonLabelGoPremiumVisible, value);
	}

	private string _buttonLabelGoPremium;
	public string ButtonLabelGoPremium
	{
		get => _buttonLabelGoPremium;
		set => SetProperty(ref _buttonLabelGoPremium, value);
	}


	public string ButtonLabelRestore => Localizer.GetString("btnRestore");

	public string TextMessagePremiumRequired => Localizer.GetString("txtMessagePremiumRequired");

	private string _alertText;
	public string AlertText
	{
		get => _alertText;
		set => SetProperty(ref _alertText, value);
	}

	/// <summary>
	/// The purchase button starts hidden and the alert empty; Load decides whether the button is
	/// shown.
	/// </summary>
	public PurchasePremiumDialogVM() : base()
	{
		_premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();

		Title = Localizer.GetString("titleDallaLinPremium");
		ButtonGoPremiumVisible = false;
		ButtonLabelGoPremium = Localizer.GetString("btnLabelGoPremium");
		AlertText = null;

	}

	public async Task Load()
	{
		try
		{
			IsBusy = true;

			var productInfo = await _premiumLicenseService.GetPremiumProductInfo();
			// Example: a localized label "Go Premium" and a price "4.99" become "Go Premium 4.99".
			ButtonLabelGoPremium = ButtonLabelGoPremium + " " + productInfo.Price;
			ButtonGoPremiumVisible = true;

			// A pending payment that is now paid hides the button silently; one still unpaid keeps
			// the button and shows the pending message.
			if (_premiumLicenseService.IsPaymentPending)
			{
				if (await _premiumLicenseService.CheckPaymentPendingPayed())
				{
					ButtonGoPremiumVisible = false;
					return;
				}
				else
				{
					AlertText = Localizer.GetString("msgPaymentPending");
					return;
				}
			}
		}
		catch (Exception e)
		{
			GlobalExceptionHandler.HandleUnexpectedError(e);
			// When the product info fails to load, the button stays hidden because the line that
			// shows it was never reached.
			AlertText = Localizer.GetString("ErrorLoadingPremiumProduct", e.Message);
		}
		finally
		{
			IsBusy = false;
		}
	}

	public async Task OnPurchaseCommand()
	{
		try
		{
			IsBusy = true;

			var result = await _premiumLicenseService.PurchasePremium();
			// AlreadyOwned and Restored count as success, because the user holds premium
			// either way.
			if (result == PremiumPurchaseResult.Purchased || result == PremiumPurchaseResult.AlreadyOwned || result == PremiumPurchaseResult.Restored)
			{
				AlertText = "";
				ButtonGoPremiumVisible = false;
				CloseDialog();
			}
            else
            {
	            // A cancellation clears the alert and leaves the button shown so the user can try
	            // again. A pending payment hides the button. Any other result is passed into the
	            // localized state message.
	            if (result == PremiumPurchaseResult.UserCancelled)
	            {
	                AlertText = "";
	            }
	            else if (result == PremiumPurchaseResult.PaymentPending)
	            {
		            AlertText = Localizer.GetString("msgPaymentPending");
		            ButtonGoPremiumVisible = false;
	            }
	            else
	            {
		            AlertText = Localizer.GetString("PurchaseStateMessage", result);
	            }
            }
        }
        catch (Exception e)
        {
	        GlobalExceptionHandler.HandleUnexpectedError(e);
            AlertText = Localizer.GetString("ErrorPurchasingPremiumProduct", e.Message);
        }
        finally
        {
            IsBusy = false;
        }
    }

    /// <summary>
    /// On a successful restore the dialog behaves as after a purchase: the alert is cleared, the
    /// button is hidden and the dialog closes. When no licence is found, a message is shown and the
    /// dialog stays open.
    /// </summary>
    public async Task OnRestoreCommand()
    {
		try
		{
			IsBusy = true;
	
			if (await _premiumLicenseService.RestorePremiumLicense())
			{
				AlertText = "";
				ButtonGoPremiumVisible = false;
				CloseDialog();
			} 
			else
			{
				AlertText = Localizer.GetString("msgNoLicenseFound");
			}
		}
		catch (Exception e)
		{
			GlobalExceptionHandler.HandleUnexpectedError(e);
			AlertText = Localizer.GetString("ErrorRestoringPremiumProduct", e.Message);
		}
		finally
		{
			IsBusy = false;
		}
    }


}
