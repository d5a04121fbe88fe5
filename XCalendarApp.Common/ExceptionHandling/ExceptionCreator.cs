/*
 * Builds a NotImplementedException whose message names the calling member, source file and line,
 * which the compiler fills in through the caller-info attributes whenever the caller leaves them
 * out.
 */
using System;
using System.Runtime.CompilerServices;

namespace XCalendarApp.Common.ExceptionHandling
{
    public class ExceptionCreator
    {
        public static NotImplementedException CreateNotImplementedException([CallerMemberName] String caller = null, [CallerFilePath] string filePath = null, [CallerLineNumber] int lineNumber = 0)
        {
            // Falls back to "Unknown" if the formatting below throws.
            string debugString = "Unknown";
            try
            {
                debugString = string.Format("NYI from {0}() at {1}:{2}", caller, filePath, lineNumber);
            }
            catch (Exception)
            {
            }

            return new NotImplementedException(debugString);
        }
    }
}
