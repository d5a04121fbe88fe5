/*
 * Base for plugins that act only on fatal reports. The full exception text, prefixed with file and
 * line, goes to the clipboard; then the user is shown the localized "UnexpectedErrorOccured" text
 * through ShowAndExit, which subclasses implement.
 */
using BraneLin.Apps.Common.Clipboard;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.Localization;

namespace BraneLin.Apps.Common.ExceptionHandling.Plugins
{
    public abstract class ExceptionFatalDialogAndExitPluginBase : IExceptionHandlerPlugin
    {
        private readonly IClipboardHelper _clipboardHelper;
        protected readonly ILocalizer _localizer;

        public ExceptionFatalDialogAndExitPluginBase(IClipboardHelper clipboardHelper, ILocalizer localizer)
        {
            _clipboardHelper = clipboardHelper;
            _localizer = localizer;
        }

        public void Handle(ExceptionInfo exceptionInfo)
        {
            if (!exceptionInfo.IsFatal)
                return;

            string message = $"{exceptionInfo.FilePath}:{exceptionInfo.LineNumber}: " + exceptionInfo.Exception.ToString();

            CopyToClipboard(message);

            // The user sees only the localized text, not the exception details.
            message = _localizer.GetString("UnexpectedErrorOccured");

            ShowAndExit(message);
        }

        public abstract void ShowAndExit(string message);

        private void CopyToClipboard(string message)
        {
            // Clipboard failures are swallowed so that ShowAndExit still runs.
            try
            {
                _clipboardHelper.AddText(message);
            }
            catch (Exception)
            {
            }
        }
    }
}
