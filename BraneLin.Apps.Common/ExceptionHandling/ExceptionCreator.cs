using System.Runtime.CompilerServices;

namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class ExceptionCreator
    {
        /// <summary>
        /// The caller attributes are filled in by the compiler at the call site, so callers pass no
        /// arguments.
        /// </summary>
        public static NotImplementedException CreateNotImplementedException(
            [CallerMemberName] string? caller = null,
            [CallerFilePath] string? filePath = null,
            [CallerLineNumber] int lineNumber = 0)
        {
            string message = "Unknown";
            try
            {
                message = $"NYI from {caller}() at {filePath}:{lineNumber}";
            }
            catch (Exception)
            {
            }

            return new NotImplementedException(message);
        }
    }
}
