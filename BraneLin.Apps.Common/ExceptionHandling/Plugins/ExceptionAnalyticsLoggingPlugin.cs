using BraneLin.Apps.Common.Analytics;

namespace BraneLin.Apps.Common.ExceptionHandling.Plugins
{
    internal class ExceptionAnalyticsLoggingPlugin : IExceptionHandlerPlugin
    {
        private readonly IAppAnalytics _appAnalytics;
        /// <summary>
        /// Holds only the previous message, so A, B, A still reports A twice. Different exceptions
        /// with the same message are skipped.
        /// </summary>
        private string lastExceptionMessage;

        public ExceptionAnalyticsLoggingPlugin(IAppAnalytics appAnalytics)
        {
            _appAnalytics = appAnalytics;
        }

        public void Handle(ExceptionInfo exceptionInfo)
        {
            // we do not want to handle the same exception again... What can happen when using try-catch block when the finally clause, handle the error again
            if (exceptionInfo.Exception.Message == lastExceptionMessage)
                return;

            lastExceptionMessage = exceptionInfo.Exception.Message;
            _appAnalytics.TrackError(exceptionInfo.Exception, exceptionInfo.IsFatal, exceptionInfo.Caller, exceptionInfo.FilePath, exceptionInfo.LineNumber);
        }
    }
}
