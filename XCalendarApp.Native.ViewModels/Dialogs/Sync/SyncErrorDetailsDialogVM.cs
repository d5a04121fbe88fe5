/*
 * Dialog view model that shows the details of one sync error and its account, and can copy those
 * details to the clipboard. The detail text is rebuilt from the stored error each time
 * ErrorDetails is read, so the copied text is the same text the dialog binds to.
 */
using System;
using System.Text;
using XCalendarApp.Common.Clipboard;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Model.Data.SyncResults;
using XCalendarApp.Model.Settings;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.ViewModels.Dialogs.Sync
{
    public class SyncErrorDetailsDialogVM : DialogVMBase
    {
        SyncResultError syncResultError;
        public string ErrorDetails
        {
            get
            {
                // Text is the error message, a blank line, an "Action:" line, then the action
                // details and a blank line if there are any, then the details; e.g. message M,
                // action A, no action details and details D give M, blank, "Action: A", blank, D.
                string details = syncResultError.ErrorMessage + Environment.NewLine + Environment.NewLine;

                details += "Action: " + syncResultError.Action + Environment.NewLine;

                string actionDetails = syncResultError.ActionDetails;
                if (!string.IsNullOrEmpty(actionDetails))
                {
                    details += actionDetails + Environment.NewLine + Environment.NewLine;
                }
                else
                {
                    details += Environment.NewLine;
                }

                details += syncResultError.Details;
                return details;
            }
        }
        public AccountType AccountType { get { return syncResultError.Account.AccountType; } }
        public string AccountTitle { get { return syncResultError.Account.AccountDescription; } }
        /// <summary>
        /// AccountDescription returns the provider e-mail, while AccountTitle returns the account
        /// description.
        /// </summary>
        public string AccountDescription { get { return syncResultError.Account.ProviderAccountEMail; } }

        public SyncErrorDetailsDialogVM(SyncResultError syncResultError)
        {
            this.syncResultError = syncResultError;
            Title = Localizer.GetString("SyncErrorDetailsDialogTitle");
        }

        /// <summary>
        /// As async void, nothing can await this, so clipboard or alert failures are caught here
        /// and passed to the fatal handler.
        /// </summary>
        public async void OnCopyTextCommand()
        {
            try
            {
                XDependencyService.Get<IXClipboardHelper>().AddText(ErrorDetails);

                await Alert.ShowInfo(Localizer.GetString("msgTextCopied"), null);
            }

            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
    }
}
