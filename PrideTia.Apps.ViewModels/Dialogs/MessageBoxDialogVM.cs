/*
 * Message box dialog with an action button and a close button. Null texts become empty strings,
 * and the action button runs the supplied callback before closing.
 */
using System;
using BraneLin.Apps.Common.ExceptionHandling;

namespace PrideTia.Apps.ViewModels.Dialogs;

public class MessageBoxDialogVM : DialogVMBase
{
    private readonly Action _action;
    public string Message { get; private set; }
    public string ActionButtonText { get; private set; }
    public string CloseButtonText { get; private set; }
    
    public MessageBoxDialogVM(string msg, string title, string actionButtonText, string closeButtonText, Action action)
    {
        Message = msg ?? "";
        Title = title ?? "";
        ActionButtonText = actionButtonText ?? "";
        CloseButtonText = closeButtonText ?? "";
        _action = action;
    }

    /// <summary>
    /// The dialog closes only if the action returns normally. An exception skips CloseDialog, is
    /// passed to the global handler and leaves the dialog open.
    /// </summary>
    public void OnActionCommand()
    {
        try
        {
            _action();
            CloseDialog();
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedError(e);
        }
    }
}
