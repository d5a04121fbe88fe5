/*
 * Backs the top-level settings dialog, which opens either the account settings built by
 * AccountSettingsDialogHelper or the options dialog.
 */
using PrideTia.Apps.ViewModels.Dialogs;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;

namespace XCalendarApp.ViewModels.Dialogs.Settings
{
    public class MainSettingsDialogVM : DialogVMBase
    {
        public MainSettingsDialogVM()
        {
            this.Title = Localizer.GetString("Settings");
        }

        public void OnAccountsCommand()
        {
            Show(AccountSettingsDialogHelper.Create());
        }

        public void OnOptionsCommand()
        {
            Show(new OptionsSettingsDialogVM());
        }
    }
}
