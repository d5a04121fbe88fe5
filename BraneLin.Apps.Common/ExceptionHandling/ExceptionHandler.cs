namespace BraneLin.Apps.Common.ExceptionHandling
{
    internal class ExceptionHandler : IExceptionHandler
    {
        private readonly IEnumerable<IExceptionHandlerPlugin> _plugins;

        public ExceptionHandler(IEnumerable<IExceptionHandlerPlugin> plugins)
        {
            _plugins = plugins;
        }

        /// <summary>
        /// Plugins run in sequence under one lock, so concurrent errors are reported one at a time.
        /// A plugin that blocks, such as a fatal dialog, holds back every later report.
        /// </summary>
        public void HandleUnexpectedError(Exception ex, bool fatal, string caller, string filePath, int lineNumber)
        {
            try
            {
                lock (this)
                {
                    // Trace data is attached before the plugins run, so each plugin sees it in
                    // ex.Data.
                    EnrichException(ex);
                    ExceptionInfo exceptionInfo = new ExceptionInfo { Exception = ex, IsFatal = fatal, Caller = caller, FilePath = filePath, LineNumber = lineNumber };
                    foreach (IExceptionHandlerPlugin plugin in _plugins)
                    {
                        try
                        {
                            plugin.Handle(exceptionInfo);
                        }
                        catch (Exception)
                        {
                            // API connection, logging to file, copy to clipboard or analytics could fail due to exception thrown by them... whatever we do - just ignore it - we can't handle the error appropriately anyway.
                        }
                    }
                }
            }
            catch (Exception)
            {
                // We are at the global exception handler... a very last resort... if we have an exception here, no way we can fix it appropriatly - so we have no chance to handle this error.. just ignore it, since we are already in an error situation
            }
        }

        private void EnrichException(Exception ex)
        {
            try
            {
                if (ex.Data != null)
                {
                    // Checked first because Add throws on a duplicate key, and the same exception
                    // can pass through here more than once.
                    if (!ex.Data.Contains("EventIntelliTrace"))
                        ex.Data.Add("EventIntelliTrace", IntelliTrace.EventIntelliTrace.ToString());
                    if (!ex.Data.Contains("SqlIntelliTrace"))
                        ex.Data.Add("SqlIntelliTrace", IntelliTrace.SqlIntelliTrace.ToString());
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
