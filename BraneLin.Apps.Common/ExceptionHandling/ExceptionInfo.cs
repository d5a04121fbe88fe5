/*
 * Carries one reported exception to each plugin, together with whether it is fatal and the calling
 * member, source file and line.
 */
namespace BraneLin.Apps.Common.ExceptionHandling
{
    public class ExceptionInfo
    {
        public Exception Exception { get; set; }

        public bool IsFatal { get; set; }

        public string Caller { get; set; }

        public string FilePath { get; set; }

        public int LineNumber { get; set; }
    }
}
