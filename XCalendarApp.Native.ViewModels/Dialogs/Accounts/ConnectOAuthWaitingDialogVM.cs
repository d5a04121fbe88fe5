/*
 * Holds a waiting dialog's state during OAuth sign-in: the sign-in view model, the redirect URL
 * and its title, and it starts busy.
 */
namespace XCalendarApp.Native.ViewModels.Dialogs.Accounts
{
    public class ConnectOAuthWaitingDialogVM : DialogVMBase
    {
        public string RedirectUrl { get; private set; }
        public ConnectOAuthAccountDialogVM ConnectOAuthAccountDialogVM { get; private set; }

        public ConnectOAuthWaitingDialogVM(ConnectOAuthAccountDialogVM connectOAuthAccountDialogVM, string redirectUrl)
        {
            this.ConnectOAuthAccountDialogVM = connectOAuthAccountDialogVM;
            this.RedirectUrl = redirectUrl;
            this.Title = connectOAuthAccountDialogVM.Title;

            IsBusy = true;
        }
    }
}
