/*
 * Base for plugins that report fatal exceptions to a crash service. Handle builds a string
 * property map of file, line and caller plus a whitelisted subset of Exception.Data, then passes
 * it with the exception to the subclass's handle. Non-fatal errors are never sent, and the last
 * message is recorded before the fatal check, so a fatal error repeating the message of the error
 * just before it, fatal or not, is also skipped.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using XCalendarApp.Common.Diagnostics;

namespace XCalendarApp.Common.ExceptionHandling.Plugins
{
    public abstract class MSAppCenterExceptionLoggingPluginBase : IExceptionHandlerPlugin
    {
        private string lastExceptionMessage;

        /// <summary>
        /// Receives the original exception and the finished property map; anything it throws is
        /// swallowed by Handle.
        /// </summary>
        protected abstract void handle(Exception ex, Dictionary<string, string> properties);

        public void Handle(ExceptionInfo exceptionInfo)
        {
            if (exceptionInfo.Exception.Message == lastExceptionMessage)
                return; // this is to limit infinite looping on exceptions sending to google analytics.

            lastExceptionMessage = exceptionInfo.Exception.Message;

            try
            {
                if (exceptionInfo.IsFatal)
                {
                    var properties = new Dictionary<String, String>();
                    // A null file path or caller becomes an empty string, so every property value
                    // is non-null.
                    properties.Add("FilePath", exceptionInfo.FilePath ?? "");
                    properties.Add("LineNumber", exceptionInfo.LineNumber.ToString());
                    properties.Add("Caller", exceptionInfo.Caller ?? "");

                    var data = exceptionInfo?.Exception?.Data;

                    if (data != null)
                    {
                        foreach (var key in data.Keys)
                        {
                            var value = data[key];

                            // A null key gives a null string, which never matches the whitelist
                            // below and is therefore dropped.
                            var keyString = key?.ToString();
                            var valueString = value?.ToString() ?? "";

                            if (AllowedExceptionData.Contains(keyString))
                            {
                                if (!properties.ContainsKey(keyString))
                                {
                                    // Newlines become '~' so multi-line text such as an
                                    // IntelliTrace dump fits one property value; '\r' characters
                                    // are left in place.
                                    valueString = valueString.Replace("\n", "~");
                                    properties.Add(keyString, valueString);
                                }
                            }
                        }
                    }

                    handle(exceptionInfo.Exception, properties);
                }
            }
            catch (Exception)
            {
                //Do nothing - crashing is not an option
            }
        }

        /// <summary>
        /// Data keys that may be forwarded, including the two IntelliTrace keys that
        /// GlobalExceptionHandler adds; every other Data entry is left out of the report.
        /// </summary>
        private static readonly string[] AllowedExceptionData = new string[]
        {
            "EventIntelliTrace",
            "SqlIntelliTrace",
            "NavigationController",
            "activityIndicator",
            "btnAdd",
            "btnFilter",
            "btnMenu",
            "btnToday",
            "imageView",
            "ViewModel"
        };
    }
}
