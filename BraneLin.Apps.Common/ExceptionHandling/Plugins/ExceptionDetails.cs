/*
 * Copies an exception's type name, message, stack trace and data into a plain object, following
 * the inner exception chain recursively so that each level becomes its own nested
 * ExceptionDetails.
 */
using System.Collections;

namespace BraneLin.Apps.Common.ExceptionHandling.Plugins
{
    public class ExceptionDetails
    {
        public ExceptionDetails()
        {
        }

        public ExceptionDetails(Exception ex)
        {
            Type = ex.GetType().Name;
            Message = ex.Message;
            StackTrace = ex.StackTrace;
            // Shares the exception's Data dictionary reference instead of copying its entries.
            Data = ex.Data;
            if (ex.InnerException != null)
                InnerException = new ExceptionDetails(ex.InnerException);
        }

        public string Type { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; }

        public IDictionary Data { get; set; }

        public ExceptionDetails InnerException { get; set; }
    }
}
