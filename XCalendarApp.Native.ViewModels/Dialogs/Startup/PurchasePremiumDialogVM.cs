/*
 * Backs the premium purchase dialog. It talks to the premium license service to load the product
 * price, check a pending payment, purchase, or restore a license. The Go Premium button stays
 * hidden until Load has fetched the product info. Each async operation sets IsBusy around its
 * work, and the finally block clears it again even when the operation fails. Failures are reported
 * to the global handler and shown in AlertText with the exception message. A successful purchase
 * or restore hides the button and closes the dialog.
 */
using BraneLin.Licenses;
using System;
using System.Text;
using System.Threading.Tasks;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class PurchasePremiumDialogVM : DialogVMBase
    {
        private readonly IPremiumLicenseService _premiumLicenseService;

        public PurchasePremiumDialogVM()
        {
            // Initialize the services.
            _premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();

            this.Title = Localizer.GetString("titleDallaLinPremium");
            // The button stays hidden until Load has fetched the price, so it is never shown
            // without one.
            this.ButtonGoPremiumVisible = false;

            this.ButtonLabelGoPremium = Localizer.GetString("btnLabelGoPremium");

            // Null means no alert is shown until one of the operations sets a message.
            this.AlertText = null;
        }

        #region Model bindings

        private bool _buttonLabelGoPremiumVisible;
        public bool ButtonGoPremiumVisible
        {
            get { return _buttonLabelGoPremiumVisible; }
            set { SetProperty(ref _buttonLabelGoPremiumVisible, value); }
        }

        private string _buttonLabelGoPremium;
        public string ButtonLabelGoPremium
        {
            get { return _buttonLabelGoPremium; }
            set { SetProperty(ref _buttonLabelGoPremium, value); }
        }

        private string _alertText;
        public string AlertText
        {
            get { return _alertText; }
            set { SetProperty(ref _alertText, value); }
        }

        public string ButtonLabelRestore
        {
            get { return Localizer.GetString("btnRestore"); }
        }

        public string TextMessagePremiumRequired
        {
            get { return Localizer.GetString("txtMessagePremiumRequired"); }
        }

        #endregion

        public async Task Load()
        {
            try
            {
                this.IsBusy = true;

                // If this throws, the button stays hidden and the catch block shows the loading
                // error instead.
                var productInfo = await _premiumLicenseService.GetPremiumProductInfo();

                // Update UI.
                this.ButtonLabelGoPremium = ButtonLabelGoPremium + " " + productInfo.Price;
                this.ButtonGoPremiumVisible = true;

                // Check if there is a pending payment.
                if (_premiumLicenseService.IsPaymentPending)
                {
                    // If the pending payment turns out to be paid, the button is hidden again.
                    // Otherwise it stays visible and the pending notice is shown.
                    if (await _premiumLicenseService.CheckPaymentPendingPayed())
                    {
                        this.ButtonGoPremiumVisible = false;
                    }
                    else
                    {
                        this.AlertText = Localizer.GetString("msgPaymentPending");
                    }
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);

                this.AlertText = Localizer.GetString("ErrorLoadingPremiumProduct", ex.Message);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public async Task OnPurchaseCommand()
        {
            try
            {
                this.IsBusy = true;

                var purchaseResult = await _premiumLicenseService.PurchasePremium();
                // Purchased, Restored and Deferred are handled alike: the alert is cleared, the
                // button hidden and the dialog closed.
                switch (purchaseResult)
                {
                    case PremiumPurchaseResult.Purchased:
                    case PremiumPurchaseResult.Restored:
                    case PremiumPurchaseResult.Deferred:
                        {
                            this.AlertText = "";

                            this.ButtonGoPremiumVisible = false;
                            this.CloseDialog();
                        }
                        break;

                    // After a cancel, only the alert is cleared. The button stays visible so the
                    // user can try again.
                    case PremiumPurchaseResult.Cancelled:
                        {
                            this.AlertText = "";
                        }
                        break;

                    // A pending payment keeps the dialog open with a notice and hides the button,
                    // so no second purchase can be started.
                    case PremiumPurchaseResult.PaymentPending:
                        {
                            this.AlertText = Localizer.GetString("msgPaymentPending");
                            this.ButtonGoPremiumVisible = false;
                        }
                        break;

                    default:
                        // Any other result is passed into the localized format string, so the user
                        // still sees which state came back.
                        this.AlertText = Localizer.GetString("PurchaseStateMessage", purchaseResult);
                        break;
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);

                this.AlertText = Localizer.GetString("ErrorPurchasingPremiumProduct", ex.Message);
            }
            finally
            {
                this.IsBusy = false;
            }
        }

        public async Task OnRestoreCommand()
        {
            try
            {
                this.IsBusy = true;

                // True closes the dialog the same way a successful purchase does. False keeps it
                // open with a no-license message.
                if (await _premiumLicenseService.RestorePremiumLicense())
                {
                    this.AlertText = "";

                    this.ButtonGoPremiumVisible = false;
                    this.CloseDialog();
                }
                else
                {
                    this.AlertText = Localizer.GetString("msgNoLicenseFound");
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedError(ex);

                this.AlertText = Localizer.GetString("ErrorRestoringPremiumProduct", ex.Message);
            }
            finally
            {
                this.IsBusy = false;
            }
        }
    }
}
