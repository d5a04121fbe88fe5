/*
 * Holds one error report from a client, serialized as JSON under short keys. It carries identity,
 * time, platform, the fatal flag, version and exception details, then optional source location and
 * environment data, and a list of IntelliTraceEventDto entries.
 */
using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;

namespace BraneLin.AnalyticsServer.Dto
{
    public class ErrorDto
    {
        [JsonPropertyName("c")]
        public Guid ClientId { get; set; }

        [JsonPropertyName("t")]
        public DateTime ErrorDateTimeUtc { get; set; }

        [JsonPropertyName("o")]
        public OsType OsType { get; set; }

        [JsonPropertyName("f")]
        public bool FatalCrash { get; set; }

        [JsonPropertyName("d")]
        public bool DebugBuild { get; set; }

        [JsonPropertyName("v")]
        public string ApplicationVersion { get; set; } = null!;

        /// <summary>
        /// Also starts null despite its non-nullable type, so it must be assigned.
        /// </summary>
        [JsonPropertyName("ex")]
        public string ExceptionType { get; set; } = null!;

        [JsonPropertyName("m")]
        public string ErrorMessage { get; set; } = string.Empty;

        /// <summary>
        /// This and the nullable properties below may be left null when the data is absent.
        /// </summary>
        [JsonPropertyName("st")]
        public string? StackTrace { get; set; }

        [JsonPropertyName("ca")]
        public string? Caller { get; set; }

        [JsonPropertyName("fn")]
        public string? FileName { get; set; }

        /// <summary>
        /// Nullable, so null means no line number rather than line zero.
        /// </summary>
        [JsonPropertyName("ln")]
        public int? LineNumber { get; set; }

        [JsonPropertyName("cu")]
        public string? Culture { get; set; }

        [JsonPropertyName("tz")]
        public string? TimeZone { get; set; }

        // Operating system information.
        [JsonPropertyName("ov")]
        public string? OsVersion { get; set; }

        [JsonPropertyName("dd")]
        public string? DeviceDescription { get; set; }

        [JsonPropertyName("sp")]
        public byte? SamplingPercentage { get; set; } = null;

        /// <summary>
        /// Starts as an empty list, so it is null only if a caller or the JSON sets it to null.
        /// </summary>
        [JsonPropertyName("it")]
        public List<IntelliTraceEventDto> IntelliTraceEvents { get; set; } = new List<IntelliTraceEventDto>();
    }
}
