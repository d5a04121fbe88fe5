/*
 * Shows one sync error: its message, a details block built from the action, the optional action
 * details and the raw details, and the affected account. Every value is read from the wrapped
 * SyncResultError on each access. The copy command puts the message and details on the clipboard
 * and confirms with an alert, and any failure there goes to the fatal error handler.
 */
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using PrideTia.Apps.Model.Domain.Accounts;
using PrideTia.Apps.Model.Domain.Sync;
using static System.Environment;
using System;
using BraneLin.Apps.Common.ExceptionHandling;

namespace PrideTia.Apps.ViewModels.Dialogs.Sync;

public class SyncErrorDetailsDialogVM : DialogVMBase
{
    private readonly SyncResultError _syncResultError;

    public SyncErrorDetailsDialogVM(SyncResultError syncResultError)
    {
        _syncResultError = syncResultError;
        Title = Localizer.GetString("SyncErrorDetailsDialogTitle");
    }

    public string ErrorMessage
    {
        get => _syncResultError.ErrorMessage;
    }
    
    public string ErrorDetails
    {
        get
        {
            // Example: Action "Upload", ActionDetails "item 5" and Details "timeout" give "Action:
            // Upload", a newline, "item 5", a blank line, then "timeout". With empty
            // ActionDetails, one blank line separates the action line from the details.
            string msg = "Action: " + _syncResultError.Action + NewLine;
            var syncResultErrorActionDetails = _syncResultError.ActionDetails;
            if (!string.IsNullOrEmpty(syncResultErrorActionDetails))
            {
                msg += syncResultErrorActionDetails + NewLine + NewLine;
            }
            else
            {
                msg += NewLine;   
            }
            msg += _syncResultError.Details;
            return msg;
        }
    }

    public IAccountInfo AccountInfo
    {
        get => _syncResultError.AccountInfo;
    }
    
    /// <summary>
    /// The method is async void, so the try/catch is what stops exceptions, including those raised
    /// after the await, from escaping it.
    /// </summary>
    public async void OnCopyTextCommand()
    {
        try
        {
            var clipboard = XDependencyService.Get<IClipboardHelper>();
            string text = ErrorMessage + NewLine + NewLine + ErrorDetails;
            clipboard.AddText(text);
            await Alert.ShowInfo(Localizer.GetString("msgTextCopied"));
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
        }
    }
}
