/*
 * Shows the log writer's text and lets the user clear it, which also closes the dialog, or copy it
 * to the clipboard. Content looks the writer up again on every read, so it reflects the log at
 * that moment.
 */
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Logging;

namespace PrideTia.Apps.ViewModels.Dialogs.Debug;

public class ViewLogfileVM : DialogVMBase
{
    public ViewLogfileVM()
    {
        Title = Localizer.GetString("ViewLogFileTitle");
    }

    public string Content => XDependencyService.Get<ILogWriter>().GetAllContent();

    public void OnClearCommand()
    {
        XDependencyService.Get<ILogWriter>().Clear();
        CloseDialog();
    }

    public async void OnCopyTextCommand()
    {
        try
        {
            IClipboardHelper clipboardHelper = XDependencyService.Get<IClipboardHelper>();
            clipboardHelper.AddText(Content);
            await Alert.ShowInfo(Localizer.GetString("msgTextCopied"));
        }
        catch (Exception exc)
        {
            // A failure while copying or showing the confirmation goes to the fatal handler, not
            // to an alert.
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
        }
    }
}
