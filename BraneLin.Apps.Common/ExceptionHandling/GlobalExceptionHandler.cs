/*
 * Static facade that forwards exceptions or plain messages, marked fatal or non-fatal, to an
 * IExceptionHandler resolved lazily on first use. The compiler fills caller, filePath and
 * lineNumber at each call site, so a report points at the code that called these methods rather
 * than at this class.
 */
using BraneLin.Apps.Common.DependencyServices;
using System.Runtime.CompilerServices;

namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class GlobalExceptionHandler
    {
        private static readonly Lazy<IExceptionHandler> _handler = new Lazy<IExceptionHandler>(
            () => XDependencyService.Get<IExceptionHandler>());

        public static void HandleUnexpectedErrorFatal(Exception ex,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            bool fatal = true;
            _handler.Value.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }

        public static void HandleUnexpectedError(Exception ex,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            bool fatal = false;
            _handler.Value.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }

        public static void HandleUnexpectedError(string message,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            // This wrapping exception is never thrown, so its StackTrace stays null; only the
            // caller info locates the source.
            Exception ex = new Exception(message);
            bool fatal = false;
            _handler.Value.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }
    }
}
