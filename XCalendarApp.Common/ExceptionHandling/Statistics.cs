using System.Runtime.CompilerServices;

namespace XCalendarApp.Common.ExceptionHandling
{
    /// <summary>
    /// The compiler fills in the source file and line of the call site.
    /// </summary>
    public static class Statistics
    {
        public static string SourceFileName([CallerFilePath] string filePath = null)
        {
            return filePath;
        }

        public static int LineNumber([CallerLineNumber] int lineNumber = 0)
        {
            return lineNumber;
        }
    }
}
