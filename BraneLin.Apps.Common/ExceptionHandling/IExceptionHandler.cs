/*
 * Declares the entry point for reporting an unexpected error with caller location.
 */
namespace BraneLin.Apps.Common.ExceptionHandling;

public interface IExceptionHandler
{
    void HandleUnexpectedError(Exception ex, bool fatal, string caller, string filePath, int lineNumber);
}
