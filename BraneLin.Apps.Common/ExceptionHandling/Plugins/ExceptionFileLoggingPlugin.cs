/*
 * Writes every reported exception, fatal or not, to the ILogger under one fixed message and leaves
 * the details to the exception itself.
 */
using BraneLin.Apps.Common.Logging;

namespace BraneLin.Apps.Common.ExceptionHandling.Plugins
{
    internal class ExceptionFileLoggingPlugin : IExceptionHandlerPlugin
    {
        private readonly ILogger _logger;

        public ExceptionFileLoggingPlugin(ILogger logger)
        {
            _logger = logger;
        }

        public void Handle(ExceptionInfo exceptionInfo)
        {
            _logger.LogError("Unexpected error occured", exceptionInfo.Exception);
        }
    }
}
