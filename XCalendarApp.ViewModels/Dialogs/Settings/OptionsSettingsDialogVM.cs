/*
 * Backs the options menu, where each command opens one settings sub-dialog. Theming, colors and
 * widget options are gated: when a premium purchase is needed, the purchase dialog opens instead
 * of the requested one. The license service is resolved once in the constructor and reused by
 * every gated command.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Licenses;
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.License;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class OptionsSettingsDialogVM : DialogVMBase
    {
        private readonly IPremiumLicenseService _premiumLicenseService;

        public OptionsSettingsDialogVM()
        {
            this.Title = Localizer.GetString("Options");

            _premiumLicenseService = XDependencyService.Get<IPremiumLicenseService>();
        }

        public void OnThemingCommand()
        {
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
            // Security options use the PrideTia library's dialog type rather than one from this
            // namespace.
            Show(new PrideTia.Apps.ViewModels.Dialogs.Settings.SecurityOptionsSettingsDialogVM());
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
            // Passes true, which the emoji dialog exposes as ShowEnable.
            Show(new EmojiSettingsDialogVM(true));
        }

        public void OnAccountSettingsCommand()
        {
            // Opens the same account dialog as the main settings menu's accounts command.
            Show(AccountSettingsDialogHelper.Create());
        }

        /// <summary>
        /// Back closes every open dialog, not just this one, unlike the appointment-options dialog,
        /// which closes only itself.
        /// </summary>
        public override void OnBackCommand()
        {
            CloseAllDialogs();
        }
    }

}
