/*
 * Snapshot of an exception's type name, message, stack trace and Data, with its inner exceptions
 * captured recursively as a chain of ExceptionDetails; the parameterless constructor leaves every
 * property null.
 */
using System;

namespace XCalendarApp.Common.ExceptionHandling.Plugins
{
    public class ExceptionDetails
    {
        public ExceptionDetails()
        {
        }

        public ExceptionDetails(Exception ex) : this()
        {
            this.Type = ex.GetType().Name;
            this.Message = ex.Message;
            this.StackTrace = ex.StackTrace;
            // Assigns the same dictionary reference, so later changes to the exception's Data also
            // show here.
            this.Data = ex.Data;
            if (ex.InnerException != null)
            {
                this.InnerException = new ExceptionDetails(ex.InnerException);
            }
        }

        public string Type { get; set; }

        public string Message { get; set; }

        public string StackTrace { get; set; } 

        public System.Collections.IDictionary Data { get; set; }

        public ExceptionDetails InnerException { get; set; }
    }
}
