/*
 * Static entry points for the runtime's unhandled and unobserved task exception events; each
 * reports the exception as fatal through an IExceptionHandler that is resolved once, on first use.
 */
using BraneLin.Apps.Common.DependencyServices;

namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class ApplicationExceptionHandler
    {
        private static Lazy<IExceptionHandler> _handler = new Lazy<IExceptionHandler>(
            () => XDependencyService.Get<IExceptionHandler>());

        public static bool HandleUnhandledException(object sender, Exception ex)
        {
            try
            {
                _handler.Value.HandleUnexpectedErrorFatal(ex);
            }
            catch (Exception)
            {
                // Tells the caller that the handler failed, including when resolving the handler
                // failed.
                return false;
            }

            return true;
        }

        public static void HandleUnobservedTaskException(object? sender, UnobservedTaskExceptionEventArgs e)
        {
            try
            {
                _handler.Value.HandleUnexpectedErrorFatal(e.Exception);
            }
            catch (Exception)
            {
                // Keeps the original exception as the inner exception.
                throw new Exception("UnobservedTaskException: " + e.Exception.Message, e.Exception);
            }
        }
    }
}
