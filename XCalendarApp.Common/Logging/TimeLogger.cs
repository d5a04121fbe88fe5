/*
 * Measures how long an operation takes: the stopwatch starts at construction, and Dispose stops it
 * and writes a debug entry with the elapsed milliseconds, so the entry appears only when the
 * module passes Logger's mask.
 */
using System;
using System.Diagnostics;

namespace XCalendarApp.Common.Logging
{
    public class TimeLogger : IDisposable
    {
        private Module mModule;
        private string mMessage;
        private Stopwatch mStopwatch;

        public TimeLogger(Module module, string message)
        {
            mModule = module;
            mMessage = message;
            mStopwatch = new Stopwatch();
            mStopwatch.Start();
        }

        public void Dispose()
        {
            mStopwatch.Stop();
            Logger.LogDebug(mModule, $"Finished {mMessage}: {mStopwatch.ElapsedMilliseconds}ms.");
        }
    }
}
