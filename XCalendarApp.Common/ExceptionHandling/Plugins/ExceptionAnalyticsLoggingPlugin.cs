/*
 * Forwards each handled exception with its fatal flag and caller info to the analytics tracker,
 * skipping one whose message equals the previous one; a different message in between resets this,
 * so alternating errors are all sent.
 */
using System;

using XCalendarApp.Common.Analytics;

namespace XCalendarApp.Common.ExceptionHandling.Plugins
{
    public class ExceptionAnalyticsLoggingPlugin : IExceptionHandlerPlugin
    {
        private string lastExceptionMessage;

        public void Handle(ExceptionInfo exceptionInfo)
        {
            if (exceptionInfo.Exception.Message == lastExceptionMessage)
                return; // this is to limit infinite looping on exceptions sending to google analytics.

            lastExceptionMessage = exceptionInfo.Exception.Message;

            DallaLinAnalytics.TrackError(exceptionInfo.Exception, exceptionInfo.IsFatal, exceptionInfo.Caller, exceptionInfo.FilePath, exceptionInfo.LineNumber);
        }
    }
}
