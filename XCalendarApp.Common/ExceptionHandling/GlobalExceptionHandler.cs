/*
 * Routes unexpected exceptions through one shared singleton to an ordered list of plugins. The
 * static entry points (the unhandled-exception and unobserved-task hooks, plus the fatal and
 * non-fatal Handle methods) capture the caller's member, file and line, then call
 * _HandleUnexpectedError. That method stamps the OS version and both IntelliTrace buffers into
 * Exception.Data and hands one ExceptionInfo to every plugin in the order they were added. Plugins
 * must be registered, for example through AddDefaultPlugins, before errors arrive; with none
 * registered an error is only enriched. Failures inside enrichment or any plugin are swallowed, so
 * handling never throws back to its caller.
 */
using System;
using System.Threading.Tasks;
using XCalendarApp.Common.Analytics;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.ExceptionHandling.Plugins;
using XCalendarApp.Common.Logging;
using System.Runtime.CompilerServices;
using System.Collections.Generic;

namespace XCalendarApp.Common.ExceptionHandling
{
    public class GlobalExceptionHandler
    {
        /// <summary>
        /// Single instance behind all the static methods; its plugin list and lock are shared by
        /// every caller.
        /// </summary>
        private static GlobalExceptionHandler instance =  new GlobalExceptionHandler();

        /// <summary>
        /// Plugins run in insertion order; no duplicate check is made, so adding the same plugin
        /// twice makes it run twice.
        /// </summary>
        private List<IExceptionHandlerPlugin> Plugins = new List<IExceptionHandlerPlugin>();


        /// <summary>
        /// Always reports the error as fatal and returns true; the caller info recorded is this
        /// method's own, because the caller-info defaults of HandleUnexpectedErrorFatal are filled
        /// in at this call site.
        /// </summary>
        public static bool HandleUnhandledException(object sender, Exception ex)
        {
            HandleUnexpectedErrorFatal(ex);
            return true;
        }

        /// <summary>
        /// Reports the task's AggregateException as fatal; as above, the recorded caller info
        /// points here rather than at the faulting task.
        /// </summary>
        public static void HandleUnobservedTaskException(object sender, UnobservedTaskExceptionEventArgs e)
        {
            HandleUnexpectedErrorFatal(e.Exception);
        }

        /// <summary>
        /// Registers file logging first and analytics second, so that is the order they run in;
        /// calling this twice registers both again.
        /// </summary>
        public static void AddDefaultPlugins()
        {
            AddExceptionHandlerPlugin(new ExceptionFileLoggingPlugin());
            AddExceptionHandlerPlugin(new ExceptionAnalyticsLoggingPlugin());
        }

        public static void AddExceptionHandlerPlugin(IExceptionHandlerPlugin plugin)
        {
            instance.Plugins.Add(plugin);
        }

        public static void HandleUnexpectedErrorFatal(Exception ex, [CallerMemberName] String caller = null , [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            bool isFatal = true;
            instance._HandleUnexpectedError(ex, isFatal, caller, filePath, lineNumber);
        }

        public static void HandleUnexpectedError(Exception ex, [CallerMemberName] String caller = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            bool isFatal = false;
            instance._HandleUnexpectedError(ex, isFatal, caller, filePath, lineNumber);
        }

        /// <summary>
        /// Wraps the message in a new Exception that is never thrown, so it carries no stack trace.
        /// </summary>
        public static void HandleUnexpectedError(string message, [CallerMemberName] String caller = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            var ex = new Exception(message);
            bool isFatal = false;
            instance._HandleUnexpectedError(ex, isFatal, caller, filePath, lineNumber);
        }

        private void _HandleUnexpectedError(Exception ex, bool fatal, String caller, string filePath, int lineNumber) 
        {
            try
            {
                // Locking the singleton serializes handling, so plugins that keep per-instance
                // state, such as the last message seen, process one error at a time.
                lock (this)
                {
                    // Enrichment mutates the caller's exception object before any plugin sees it,
                    // so the added Data keys travel with the exception to every plugin.
                    EnrichException(ex);
                    var exceptionInfo = new ExceptionInfo
                    {
                        Exception = ex,
                        IsFatal = fatal,
                        Caller = caller,
                        FilePath = filePath,
                        LineNumber = lineNumber
                    };

                    //Call all plugins
                    foreach(var plug in Plugins)
                    {
                        // Each plugin is isolated: one that throws does not stop the later ones
                        // from running.
                        try
                        {
                            plug.Handle(exceptionInfo);
                        }
                        catch (Exception)
                        {
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do nothing. Cannot handle exception with exception handler - recursion issues.
            }
        }

        /// <summary>
        /// Adds each diagnostic key only if it is absent, so handling the same exception again
        /// keeps the first snapshot instead of throwing on a duplicate key.
        /// </summary>
        private void EnrichException(Exception ex)
        {
            try
            {
                if (ex.Data != null)
                {
                    if (!ex.Data.Contains("OsVersion"))
                        ex.Data.Add("OsVersion", OSVersion.GetOsVersion());

                    // The IntelliTrace buffers are rendered to strings at this moment, so entries
                    // added to them later do not change what was recorded.
                    if (!ex.Data.Contains("EventIntelliTrace"))
                        ex.Data.Add("EventIntelliTrace", IntelliTrace.EventIntelliTrace.ToString());

                    if (!ex.Data.Contains("SqlIntelliTrace"))
                        ex.Data.Add("SqlIntelliTrace", IntelliTrace.SqlIntelliTrace.ToString());
                }
            }
            catch (Exception)
            {
                //Do nothing. Cannot handle exception with exception handler - recursion issues.
            }
        }
    }
}
