using System.Runtime.CompilerServices;

namespace BraneLin.Apps.Common.ExceptionHandling
{
    public static class IExceptionHandlerExtensions
    {
        /// <summary>
        /// Convenience overloads. The compiler fills caller info at the call site of these
        /// extensions.
        /// </summary>
        public static void HandleUnexpectedErrorFatal(this IExceptionHandler handler, Exception ex,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            bool fatal = true;
            handler.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }

        public static void HandleUnexpectedError(this IExceptionHandler handler, Exception ex,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            bool fatal = false;
            handler.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }

        /// <summary>
        /// The created exception is never thrown, so its StackTrace is null.
        /// </summary>
        public static void HandleUnexpectedError(this IExceptionHandler handler, string message,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            Exception ex = new Exception(message);
            bool fatal = false;
            handler.HandleUnexpectedError(ex, fatal, caller, filePath, lineNumber);
        }
    }
}
