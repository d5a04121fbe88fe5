/*
 * Plain carrier handed to each exception-handler plugin: the exception, whether it is fatal, and
 * the reporting caller's member, file and line.
 */
using System;

namespace XCalendarApp.Common.ExceptionHandling
{
    public class ExceptionInfo
    {
        public Exception Exception {get;set;}

        public bool IsFatal {get;set;}

        public string Caller {get;set;}
        
        public string FilePath {get;set;}
        
        public int LineNumber {get;set;}
    }
}
