/*
 * Starts a stopwatch, holding a message, on construction and stops it on Dispose, so a using block
 * marks the timed span.
 */
using System.Diagnostics;

namespace BraneLin.Apps.Common.Diagnostics;

public class DebugTimer : IDisposable
{
    private Stopwatch stopwatch = new Stopwatch();
    private string debugMessage;

    public DebugTimer(string debugMessage)
    {
        this.debugMessage = debugMessage;
        stopwatch.Start();
    }

    public void Dispose()
    {
        stopwatch.Stop();
    }
}
