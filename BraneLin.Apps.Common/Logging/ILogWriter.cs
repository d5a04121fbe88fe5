/*
 * Declares a log sink that appends messages, clears, and returns everything written.
 */
namespace BraneLin.Apps.Common.Logging;

public interface ILogWriter
{
    void Clear();

    void Log(string message);

    string GetAllContent();
}
