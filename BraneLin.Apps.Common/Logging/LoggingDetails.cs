/*
 * Pairs a log message text with its category, both as settable strings.
 */
namespace BraneLin.Apps.Common.Logging;

public class LoggingDetails
{
    public string Message { get; set; }

    public string MessageCategory { get; set; }
}
