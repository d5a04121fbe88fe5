using System.Runtime.CompilerServices;
using BraneLin.Apps.Common.Net.Exceptions;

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

        /// <summary>
        /// Failures of the connection itself (no network, refused, timed out) are expected on a
        /// phone and are not reported; an error status from the server goes to the handler as a
        /// non-fatal error. Any other exception is left to the caller (false).
        /// </summary>
        public static bool TryHandleHttpRequestException(this Exception ex, IExceptionHandler handler,
            [CallerMemberName] string caller = null!, [CallerFilePath] string filePath = null!, [CallerLineNumber] int lineNumber = 0)
        {
            if (ex is HttpException httpException)
            {
                if (httpException.StatusCode != null)
                    handler.HandleUnexpectedError(ex, false, caller, filePath, lineNumber);
                return true;
            }
            return ex is NoInternetAvailableException || ex is NoNetworkAvailableException || ex is OperationCanceledException;
        }
    }
}
