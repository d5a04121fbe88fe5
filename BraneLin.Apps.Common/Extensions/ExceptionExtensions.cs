/*
 * Returns the exception's ToString text, which includes inner exceptions and the stack trace.
 */
namespace BraneLin.Apps.Common.Extensions
{
    public static class ExceptionExtensions
    {
        public static string FormatFullException(this Exception ex)
        {
            return ex.ToString();
        }
    }
}
