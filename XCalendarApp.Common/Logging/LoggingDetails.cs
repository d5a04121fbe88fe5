/*
 * Plain holder pairing a log message with its category, without behavior.
 */
namespace XCalendarApp.Common.Logging
{
    public class LoggingDetails
    {
        public string Message { get; set; }

        public string MessageCategory { get; set; }
    }
}
