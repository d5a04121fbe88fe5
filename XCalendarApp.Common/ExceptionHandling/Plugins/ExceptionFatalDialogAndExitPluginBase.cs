using System;
using XCalendarApp.Common.Clipboard;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.ExceptionHandling.Plugins
{
    public abstract class ExceptionFatalDialogAndExitPluginBase : IExceptionHandlerPlugin
    {
        public abstract void ShowAndExit(string message);
        public void Handle(ExceptionInfo exceptionInfo)
        {
            // Non-fatal errors are ignored. The full text with file and line goes only to the
            // clipboard; the dialog shows the generic localized message.
            if (exceptionInfo.IsFatal)
            {
                string message = string.Format("{0}:{1}: ", exceptionInfo.FilePath, exceptionInfo.LineNumber) + exceptionInfo.Exception.ToString();

                //Have to copy message to clipboard before showing dialog
                //Since most of the times ShowAndExit function will block - showing a dialog, or a framework exception
                CopyToClipboard(message);

                message = Localizer.GetString("UnexpectedErrorOccured");
                ShowAndExit(message);
            }
        }

        /// <summary>
        /// Clipboard failures are swallowed so they never stop the dialog.
        /// </summary>
        private void CopyToClipboard(string message)
        {
            try
            {
                XDependencyService.Get<IXClipboardHelper>().AddText(message);
            }
            catch (Exception) 
            {
            }
        }
    }
}
