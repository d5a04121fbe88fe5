/*
 * Reports a widget error to the global exception handler as soon as it is constructed, and can
 * later show the same text in an info alert.
 */
using System.Threading.Tasks;
using BraneLin.Apps.Common.ExceptionHandling;

namespace PrideTia.Apps.ViewModels.Dialogs.Startup;

public class WidgetErrorDialogVM : DialogVMBase
{
    private readonly string lastError;

    public WidgetErrorDialogVM(string lastError)
    {
        this.lastError = lastError;
        // Reporting happens in the constructor, so creating the view model logs the error even if
        // Show is never called.
        GlobalExceptionHandler.HandleUnexpectedError(new System.Exception("WIDGET ERROR: " + lastError));
    }

    public async Task Show()
    {
        await Alert.ShowInfo(lastError, "Last Widget error");
    }
}
