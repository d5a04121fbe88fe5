/*
 * Sends fatal exceptions to App Center Crashes with call-site metadata plus allowed entries from
 * the exception's Data dictionary, and drops non-fatal ones. The last seen message is kept per
 * instance, so an exception repeating the previous message is skipped whether fatal or not. Any
 * failure while reporting is swallowed.
 */
using Microsoft.AppCenter.Crashes;

namespace BraneLin.Apps.Common.ExceptionHandling.Plugins;

public class MSAppCenterExceptionLoggingPlugin : IExceptionHandlerPlugin
{
    /// <summary>
    /// Only Data keys in this list are copied into the crash metadata, matched exactly and
    /// case-sensitively.
    /// </summary>
    private static readonly string[] AllowedExceptionData = new string[] {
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

    private string? lastExceptionMessage = null;

    public void Handle(ExceptionInfo exceptionInfo)
    {
        //Prevent duplicate reporting of same exception
        if (exceptionInfo.Exception.Message == lastExceptionMessage)
        {
            return;
        }

        // Updated before the fatal check, so a non-fatal exception with the same message
        // suppresses a following fatal one.
        lastExceptionMessage = exceptionInfo.Exception.Message;

        try
        {
            //Report crashes
            if (exceptionInfo.IsFatal)
            {
                var metadata = new Dictionary<string, string>
               {
                   { "FilePath",  exceptionInfo.FilePath ?? ""},
                   { "LineNumber",  exceptionInfo.LineNumber.ToString()},
                   { "Caller",  exceptionInfo.Caller ?? "" }
               };

                var data = exceptionInfo?.Exception?.Data;

                if (data != null)
                {
                    foreach (var (key, value) in from object? key in data.Keys
                                                 let value = data[key]
                                                 select (key?.ToString(), value?.ToString()))
                    {
                        var stringValue = value;

                        // Existing keys such as FilePath are never overwritten, since a duplicate
                        // Add would throw and abort the report.
                        if (AllowedExceptionData.Contains(key) && metadata.ContainsKey(key!) == false)
                        {
                            // Newlines become "~", so "a\nb" is sent as "a~b".
                            stringValue = stringValue!.Replace("\n", "~");

                            metadata.Add(key!, stringValue);
                        }
                    }
                }

                Crashes.TrackError(exceptionInfo!.Exception, metadata);
            }
        }
        catch (Exception)
        {
            //If errors occur during error logging, do nothing as there is nothing to do with it anyway.
        }
    }
}
