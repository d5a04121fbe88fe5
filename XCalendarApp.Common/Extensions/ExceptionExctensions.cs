/*
 * Builds one string from the exception's ToString text followed by the ToString text of each inner
 * exception, each starting on a new line with "Inner exception: ".
 */
using System;
using XCalendarApp.Common.Localization;

namespace XCalendarApp.Common.Extensions
{
    public static class ExceptionExctensions
    {
        public static string FormatFullException(this Exception ex)
        {
            // Create detailed description of invalid state
            var detailedDescription = ex.ToString();
            var exception = ex.InnerException;
            // Follows the InnerException chain until it reaches null, appending every nested level
            // in turn.
            while (exception != null)
            {
                detailedDescription += Environment.NewLine + "Inner exception: " + exception.ToString();
                exception = exception.InnerException;
            }
            return detailedDescription;
        }
    }
}
