/*
 * Starts a Stopwatch when constructed and stops it in Dispose, so wrapping code in a using block
 * measures its run time; the message is kept in a field.
 */
using System;
using System.Diagnostics;

namespace XCalendarApp.Common.Diagnostics
{
    public class DebugTimer : IDisposable
    {
        private string debugMessage;

        Stopwatch stopwatch = new Stopwatch();

        public DebugTimer(string debugMessage)
        {
            this.debugMessage = debugMessage;
            this.stopwatch.Start();
        }

        public void Dispose()
        {
            this.stopwatch.Stop();
        }
    }
}
