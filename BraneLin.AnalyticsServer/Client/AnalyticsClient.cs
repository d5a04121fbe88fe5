/*
 * Turns app events and exceptions into analytics records and collects them in memory. Create reads
 * the config once, and every later record uses that fixed config to decide by chance whether to
 * keep the record, then stamps the sampling rate on it. LogIntelliTrace fills a rolling buffer of
 * recent trace messages, which LogError copies into error records. The trace buffer and Pending
 * share one lock, and this class never removes anything from Pending.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text.Json;
using BraneLin.AnalyticsServer.Dto;

namespace BraneLin.AnalyticsServer.Client
{
    /// <summary>
    /// Builds ApplicationEventDto and ErrorDto records with the sampling and detail settings of the
    /// ConfigDto cached in analyticsConfigCacheDirPath (or the defaults) and keeps them in Pending
    /// until they are sent. The last trace messages go with each error, as the config says.
    /// </summary>
    public class AnalyticsClient : IAnalyticsClient
    {
        /// <summary>
        /// The trace buffer holds at most this many messages, the newest ones.
        /// </summary>
        private const int MaxIntelliTraceEvents = 50;
        private const string ConfigFileName = "analytics-config.json";

        private readonly Guid _applicationId;
        private readonly OsType _osType;
        /// <summary>
        /// These delegates are called again for each record, so a value that changes later shows up
        /// in later records.
        /// </summary>
        private readonly Func<Guid> _clientId;
        private readonly Func<string> _applicationVersion;
        private readonly Func<string> _deviceDescription;
        private readonly ConfigDto _config;
        /// <summary>
        /// Guarded by _lock, because LogIntelliTrace and LogError both touch it.
        /// </summary>
        private readonly Queue<IntelliTraceEventDto> _intelliTrace = new Queue<IntelliTraceEventDto>();
        private readonly Random _random = new Random();
        private readonly object _lock = new object();

        public List<object> Pending { get; } = new List<object>();

        private AnalyticsClient(Guid applicationId, OsType osType, Func<Guid> clientId, Func<string> applicationVersion,
            Func<string> deviceDescription, ConfigDto config)
        {
            _applicationId = applicationId;
            _osType = osType;
            _clientId = clientId;
            _applicationVersion = applicationVersion;
            _deviceDescription = deviceDescription;
            _config = config;
        }

        public static AnalyticsClient Create(Guid applicationId, OsType osType, bool keepConfigInSync,
            Func<Guid> clientId, Func<string> applicationVersion, Func<string> deviceDescription,
            string analyticsConfigCacheDirPath = null)
        {
            return new AnalyticsClient(applicationId, osType, clientId, applicationVersion, deviceDescription,
                LoadConfig(analyticsConfigCacheDirPath));
        }

        /// <summary>
        /// Uses the cached file only if it exists, deserializes to non-null and is still valid. A
        /// null dir, a missing file, a null result or an expired config all give the defaults:
        /// everything kept, with stack and trace. Malformed JSON makes Deserialize throw, so Create
        /// throws too.
        /// </summary>
        private static ConfigDto LoadConfig(string dirPath)
        {
            var path = dirPath == null ? null : Path.Combine(dirPath, ConfigFileName);
            if (path != null && File.Exists(path))
            {
                var config = JsonSerializer.Deserialize<ConfigDto>(File.ReadAllText(path));
                if (config != null && config.ConfigValidUntilDateTimeUtc > DateTime.UtcNow)
                    return config;
            }

            return new ConfigDto
            {
                EventSamplingPercentage = 100,
                NonFatalErrorConfig = new ErrorConfigDto { SamplingPercentage = 100, LogStackTrace = true, LogIntelliTrace = true },
                FatalErrorConfig = new ErrorConfigDto { SamplingPercentage = 100, LogStackTrace = true, LogIntelliTrace = true }
            };
        }

        /// <summary>
        /// At 100 or more every record is kept. Otherwise Next(100) yields 0 to 99, so 25 keeps
        /// about one record in four and 0 keeps none.
        /// </summary>
        private bool Sampled(byte percentage) => percentage >= 100 || _random.Next(100) < percentage;

        /// <summary>
        /// Full sampling is recorded as null and a partial rate as itself, e.g. 100 gives null and
        /// 25 gives 25.
        /// </summary>
        private static byte? SamplingOf(byte percentage) => percentage >= 100 ? null : percentage;

        public void LogIntelliTrace(string message)
        {
            lock (_lock)
            {
                _intelliTrace.Enqueue(new IntelliTraceEventDto { TraceEventTimeUtc = DateTime.UtcNow, TraceMessage = message ?? string.Empty });
                // Enqueueing the 51st message drops the oldest, so only the last 50 remain.
                while (_intelliTrace.Count > MaxIntelliTraceEvents)
                    _intelliTrace.Dequeue();
            }
        }

        /// <summary>
        /// An unsampled event returns before any delegate is called.
        /// </summary>
        public void LogApplicationEvent(string eventName)
        {
            if (!Sampled(_config.EventSamplingPercentage))
                return;

            var dto = new ApplicationEventDto
            {
                ClientId = _clientId(),
                EventDateTimeUtc = DateTime.UtcNow,
                OsType = _osType,
                ApplicationVersion = _applicationVersion(),
                EventName = eventName ?? string.Empty,
                SamplingPercentage = SamplingOf(_config.EventSamplingPercentage)
            };
            lock (_lock)
                Pending.Add(dto);
        }

        public void LogError(Exception ex, bool fatal, string caller, string file, int lineNumber)
        {
            // Fatal and non-fatal errors each have their own rate and detail settings.
            var config = fatal ? _config.FatalErrorConfig : _config.NonFatalErrorConfig;
            if (!Sampled(config.SamplingPercentage))
                return;

            var dto = new ErrorDto
            {
                ClientId = _clientId(),
                ErrorDateTimeUtc = DateTime.UtcNow,
                OsType = _osType,
                FatalCrash = fatal,
                ApplicationVersion = _applicationVersion(),
                ExceptionType = ex.GetType().FullName,
                ErrorMessage = ex.Message,
                StackTrace = config.LogStackTrace ? ex.StackTrace : null,
                Caller = caller,
                FileName = file == null ? null : Path.GetFileName(file),
                LineNumber = lineNumber,
                Culture = CultureInfo.CurrentCulture.Name,
                TimeZone = TimeZoneInfo.Local.Id,
                OsVersion = Environment.OSVersion.VersionString,
                DeviceDescription = _deviceDescription(),
                SamplingPercentage = SamplingOf(config.SamplingPercentage)
            };
            // The trace copy and the add share one lock, so the buffer can't change during the
            // copy.
            lock (_lock)
            {
                if (config.LogIntelliTrace)
                    dto.IntelliTraceEvents = _intelliTrace.ToList();
                Pending.Add(dto);
            }
        }
    }
}
