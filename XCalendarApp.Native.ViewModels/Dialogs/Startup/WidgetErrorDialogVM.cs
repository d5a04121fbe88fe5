/*
 * Reports a widget error message to the global exception handler and can show it to the user in an
 * info alert.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.Common.ExceptionHandling;

namespace XCalendarApp.Native.ViewModels.Dialogs.Startup
{
    public class WidgetErrorDialogVM : DialogVMBase
    {
        private readonly string lastError;

        public WidgetErrorDialogVM(string lastError)
        {
            this.lastError = lastError;

            // The error is reported as soon as the dialog is built, even if Show is never called.
            // The "WIDGET ERROR: " prefix marks it in the report.
            GlobalExceptionHandler.HandleUnexpectedError(new Exception("WIDGET ERROR: " + lastError));
        }

        public async Task Show()
        {
            await Alert.ShowInfo(this.lastError, "Last Widget error");
        }
    }
}
