/*
 * Application-wide logger: a lazily created singleton formats each entry with a timestamp, level
 * and thread id and hands it to the IXLogger platform service. Errors and warnings are always
 * written, while info and debug entries pass only when their module's bits intersect the
 * ModulesToLog mask. Both the mask and the day of the last entry are persisted through
 * ApplicationSettings and read back in the constructor. The store is cleared the first time
 * something is logged on a new day.
 */
using System;
using System.Runtime.CompilerServices;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Extensions;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Logging
{
    public class Logger
    {
        private enum LogType
        {
            ERR,
            WRN,
            INF,
            DBG
        }

        public const int ModulesToLogOn = 5141;
        public const int ModulesToLogOff = 0;

        private int modulesToLog;
        public int ModulesToLog
        {
            get => modulesToLog;
            set
            {
                modulesToLog = value;
                ApplicationSettings.Instance.SetSetting(nameof(ModulesToLog), value);
            }
        }

        private DateTime lastLogDay;
        public DateTime LastLogDay
        {
            get => lastLogDay;
            set
            {
                lastLogDay = value;
                ApplicationSettings.Instance.SetSetting(nameof(LastLogDay), value);
            }
        }

        /// <summary>
        /// On means any positive mask; switching it on restores the preset ModulesToLogOn mask
        /// rather than any earlier custom value.
        /// </summary>
        public bool IsOn
        {
            get => ModulesToLog > 0;
            set => ModulesToLog = value ? ModulesToLogOn : ModulesToLogOff;
        }

        #region Singleton

        private static Logger _instance;
        public static Logger Instance => _instance ?? (_instance = new Logger());

        /// <summary>
        /// If reading the settings throws, logging starts off and with no previous log day, so the
        /// next entry clears the store.
        /// </summary>
        internal Logger()
        {
            const int defaultModule = 0;
            try
            {
                modulesToLog = ApplicationSettings.Instance.GetSetting(nameof(ModulesToLog), defaultModule);
                lastLogDay = ApplicationSettings.Instance.GetSetting(nameof(LastLogDay), DateTime.MinValue);
            }
            catch (Exception)
            {
                modulesToLog = defaultModule;
                lastLogDay = DateTime.MinValue;
            }
        }
        #endregion


        private IXLogger logger;

        private void Log(LogType logType, string message)
        {
            lock (this)
            {
                var now = DateTime.Now;
                string timestamp = now.ToString("dd-MM-yyyy HH:mm:ss.fff");
                // The thread id is written as four hex digits, e.g. thread 26 becomes 001A.
                string threadId = Environment.CurrentManagedThreadId.ToString("X4");
                string line = $"{timestamp}: {logType.ToString()} {threadId} - {message}";

                if (logger == null)
                {
                    logger = XDependencyService.Get<IXLogger>();
                }

                DateTime today = DateTime.Today;
                // Only today's entries are kept: the first entry on a new day, or the very first
                // entry since LastLogDay starts at DateTime.MinValue, clears the store before it
                // is written.
                if (LastLogDay != today)
                {
                    LastLogDay = today;
                    logger.Clear();
                }

                logger.Log(line);
            }
        }

        public static void LogError(Exception ex)
        {
            Instance.Log(LogType.ERR, ex.FormatFullException());
        }

        public static void LogError(string message, Exception ex = null)
        {
            if (ex != null)
            {
                message += Environment.NewLine + ex.FormatFullException();
            }
            Instance.Log(LogType.ERR, message);
        }

        public static void LogWarning(string message)
        {
            Instance.Log(LogType.WRN, message);
        }

        public static void LogInfo(Module module, string message)
        {
            // Bitwise test: a module value of 4 against a mask of 5 gives 4, so the entry is
            // written; against a mask of 0 nothing passes.
            if (((int)module & Instance.ModulesToLog) > 0)
            {
                Instance.Log(LogType.INF, message);
            }
        }

        public static void LogDebug(Module module, string message)
        {
            if (((int)module & Instance.ModulesToLog) > 0)
            {
                Instance.Log(LogType.DBG, message);
            }
        }

        /// <summary>
        /// The caller must dispose the returned TimeLogger, typically in a using block, to log the
        /// matching Finished entry; message defaults to the calling member's name.
        /// </summary>
        public static TimeLogger LogTime(Module module, [CallerMemberName] string message = null)
        {
            LogDebug(module, "Starting " + message);
            return new TimeLogger(module, message);
        }
    }
}
