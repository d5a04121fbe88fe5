using System;

namespace BraneLin.AnalyticsServer.Client
{
    /// <summary>
    /// Collects the app's events and errors as the analytics server's DTOs.
    /// </summary>
    public interface IAnalyticsClient
    {
        void LogIntelliTrace(string message);
        void LogApplicationEvent(string eventName);
        void LogError(Exception ex, bool fatal, string caller, string file, int lineNumber);
    }
}
