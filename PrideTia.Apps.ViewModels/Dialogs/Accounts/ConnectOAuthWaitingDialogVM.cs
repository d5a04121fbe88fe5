/*
 * Waiting-dialog state for an OAuth sign-in: keeps the connecting dialog's view model, its title
 * and the redirect URL as text, and starts out busy.
 */
using BraneLin.Apps.Common.Localization;

namespace PrideTia.Apps.ViewModels.Dialogs.Accounts;

public class ConnectOAuthWaitingDialogVM : DialogVMBase
{
    public string RedirectUrl { get; private set; }
    public ConnectOAuthAccountDialogVM ConnectOAuthAccountDialogVM { get; private set; }

    public ConnectOAuthWaitingDialogVM(
        ConnectOAuthAccountDialogVM connectOAuthAccountDialogVM, 
        Uri redirectUrl)
    {
        ConnectOAuthAccountDialogVM = connectOAuthAccountDialogVM;
        RedirectUrl = redirectUrl.ToString();
        Title = connectOAuthAccountDialogVM.Title;
        IsBusy = true;
    }
}
