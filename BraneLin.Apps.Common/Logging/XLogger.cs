/*
 * Writes log lines to an ILogWriter. Errors and warnings are always written, while info and debug
 * lines pass only when their module's bits overlap the ModulesToLog mask. The mask and the last
 * day a line was written persist through IAppSettings, so they survive restarts. Each write checks
 * the current day, and the first write on a new day clears the writer, so it holds only that day's
 * lines.
 */
using System;
using System.Globalization;
using BraneLin.Apps.Common.Settings;
using BraneLin.Apps.Common.Extensions;

namespace BraneLin.Apps.Common.Logging;

public class XLogger : ILogger
{
    public XLogger(IAppSettings settings, ILogWriter logWriter)
    {
        _settings = settings;
        _logWriter = logWriter;

        // When the settings cannot be read, logging falls back to off and the last day to
        // MinValue. With MinValue, the first write clears the writer.
        try
        {
            modulesToLog = _settings.GetSetting(nameof(ModulesToLog), ModulesToLogOff);
            lastLogDay = _settings.GetSetting(nameof(LastLogDay), DateTime.MinValue);
        }
        catch (Exception)
        {
            modulesToLog = ModulesToLogOff;
            lastLogDay = DateTime.MinValue;
        }
    }

    /// <summary>
    /// Setting IsOn to true stores this mask, and setting it to false stores zero.
    /// </summary>
    public const int ModulesToLogOn = 5141;
    public const int ModulesToLogOff = 0;

    private enum LogType { ERR, WRN, INF, DBG };

    public int ModulesToLog
    {
        get => modulesToLog;
        // Each assignment is written to settings at once, so the mask outlives the process.
        set
        {
            modulesToLog = value;
            _settings.SetSetting(nameof(ModulesToLog), value);
        }
    }

    public DateTime LastLogDay
    {
        get => lastLogDay;
        set
        {
            lastLogDay = value;
            _settings.SetSetting(nameof(LastLogDay), value);
        }
    }

    public bool IsOn
    {
        // Any mask above zero counts as on.
        get => modulesToLog > ModulesToLogOff;
        set => ModulesToLog = value ? ModulesToLogOn : ModulesToLogOff;
    }

    public void LogError(Exception ex)
    {
        Log(LogType.ERR, ex.FormatFullException());
    }

    public void LogError(string message, Exception ex)
    {
        if (ex != null)
        {
            message += Environment.NewLine + ex.FormatFullException();
        }

        Log(LogType.ERR, message);
    }

    public void LogWarning(string message)
    {
        Log(LogType.WRN, message);
    }

    public void LogInfo(Module module, string message)
    {
        // The filter is a bitwise AND. With a module value of 4 and a mask of 5, 4 & 5 = 4, so the
        // line is written. With a mask of 0 every info line is dropped.
        if (((int)module & ModulesToLog) > 0)
        {
            Log(LogType.INF, message);
        }
    }

    public void LogDebug(Module module, string message)
    {
        if (((int)module & ModulesToLog) > 0)
        {
            Log(LogType.DBG, message);
        }
    }

    private readonly IAppSettings _settings;
    private readonly ILogWriter _logWriter;
    private int modulesToLog;
    private DateTime lastLogDay;

    void Log(LogType logType, string message)
    {
        // The lock serializes formatting, the day check and the write, so lines don't interleave
        // and a day change clears the writer only once.
        lock (this)
        {
            var date = DateTime.Now;
            var threadId = Environment.CurrentManagedThreadId;
            var threadIdStr = threadId.ToString("X4");
            var formattedDate = date.ToString("dd-MM-yyyy HH:mm:ss.fff", CultureInfo.InvariantCulture);
            // A line holds the invariant-culture timestamp, the level name such as DBG, the thread
            // id as four uppercase hex digits and then the message. Thread 26 appears as 001A.
            var formattedMessage = string.Format("{0}: {1} {2} - {3}", formattedDate, logType.ToString(), threadIdStr, message);

            var logDay = DateTime.Today;
            var lastLogDay = LastLogDay;
            // The LastLogDay setter persists the new day before the clear, so a restart on the
            // same day keeps the existing lines.
            if (lastLogDay != logDay)
            {
                LastLogDay = logDay;
                _logWriter.Clear();
            }

            _logWriter.Log(formattedMessage);
        }
    }
}
