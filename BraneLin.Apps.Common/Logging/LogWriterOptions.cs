/*
 * Carries one setting, the file name a log writer writes to.
 */
namespace BraneLin.Apps.Common.Logging;

public class LogWriterOptions
{
    public string LogFileName { get; set; }
}
