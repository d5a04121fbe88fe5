/*
 * Static front for logging that forwards every call to the ILogger taken from XDependencyService.
 * That logger is resolved lazily on the first call and then reused for the life of the process.
 * LogTime pairs a "Starting" debug line with a TimeLogger, which writes the matching "Finished"
 * line and elapsed milliseconds when it is disposed.
 */
using System;
using System.Runtime.CompilerServices;
using BraneLin.Apps.Common.DependencyServices;

namespace BraneLin.Apps.Common.Logging;

public class Logger
{
    /// <summary>
    /// Lazy with the default mode resolves the logger at most once, even when threads race on the
    /// first call.
    /// </summary>
    private static Lazy<ILogger> _instance = new (() =>
        XDependencyService.Get<ILogger>());
    /// <summary>
    /// The cast throws InvalidCastException when the registered ILogger is not an XLogger.
    /// </summary>
    public static XLogger GetLogger()
    {
        return (XLogger)_instance.Value;
    }

    #region Log Shortcuts

    public static void LogError(Exception ex)
    {
        _instance.Value.LogError(ex);
    }

    public static void LogError(string message, Exception ex = null)
    {
        _instance.Value.LogError(message, ex);
    }

    public static void LogWarning(string message)
    {
        _instance.Value.LogWarning(message);
    }

    public static void LogInfo(Module module, string message)
    {
        _instance.Value.LogInfo(module, message);
    }

    public static void LogDebug(Module module, string message)
    {
        _instance.Value.LogDebug(module, message);
    }

    #endregion

    #region Timing Logger

    /// <summary>
    /// CallerMemberName fills message with the calling member's name when none is passed, so "using
    /// (Logger.LogTime(module))" inside Load logs "Starting Load" and later "Finished Load: 12ms."
    /// </summary>
    public static TimeLogger LogTime(Module module, [CallerMemberName]string message = null)
    {
        LogDebug(module, "Starting " + message);
        return new TimeLogger(module, message);
    }

    #endregion
}
