/*
 * Writes every handled exception, fatal or not, to the application log as an error under one fixed
 * message.
 */
using System;

using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.ExceptionHandling.Plugins
{
    public class ExceptionFileLoggingPlugin : IExceptionHandlerPlugin
    {
        public void Handle(ExceptionInfo exceptionInfo)
        {
            Logger.LogError("Unexpected error occured", exceptionInfo.Exception);
        }
    }
}
