/*
 * Defines the Module categories and a logger contract with error, warning, info and debug levels,
 * where info and debug carry a module.
 */
namespace BraneLin.Apps.Common.Logging;

/// <summary>
/// Each member is a distinct power of two, so modules combine bitwise: Network | Analytics is 1 +
/// 32 = 33.
/// </summary>
public enum Module
{
    Network = 1 << 0,
    Model = 1 << 1,
    Account = 1 << 2,
    Threading = 1 << 3,
    BackgroundTask = 1 << 4,
    Analytics = 1 << 5,
    SqlUnitOfWork = 1 << 6,
    SqlTransaction = 1 << 7,
    SqlQuery = 1 << 8,
    Synchronisation = 1 << 9,
    Scheduling = 1 << 10,
    UnitTest = 1 << 11,
    Startup = 1 << 12
}

public interface ILogger
{
    void LogError(Exception ex);

    void LogError(string message, Exception? ex = null);

    void LogWarning(string message);

    /// <summary>
    /// Logging info message 
    /// </summary>
    void LogInfo(Module module, string message);

    /// <summary>
    /// Logging debug message 
    /// </summary>
    void LogDebug(Module module, string message);
}
