/*
 * Starts a stopwatch when it is constructed and, on Dispose, logs the elapsed milliseconds at
 * debug level through Logger for the given module. It is meant to wrap a using block, as
 * Logger.LogTime does.
 */
using System;
using System.Diagnostics;

namespace BraneLin.Apps.Common.Logging;

public class TimeLogger(Module module, string message) : IDisposable
{
    private Module mModule = module;
    private string mMessage = message;

    private Stopwatch mStopwatch = Stopwatch.StartNew();

    public void Dispose()
    {
        mStopwatch.Stop();
        Logger.LogDebug(mModule, $"Finished {mMessage}: {mStopwatch.ElapsedMilliseconds}ms.");
    }
}
