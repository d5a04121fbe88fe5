/*
 * Holds one application event sent by a client, serialized as JSON under one- or two-letter
 * property keys.
 */
using System;
using System.Text.Json.Serialization;

namespace BraneLin.AnalyticsServer.Dto
{
    public class ApplicationEventDto
    {
        [JsonPropertyName("c")]
        public Guid ClientId { get; set; }

        [JsonPropertyName("t")]
        public DateTime EventDateTimeUtc { get; set; }

        [JsonPropertyName("o")]
        public OsType OsType { get; set; }

        [JsonPropertyName("d")]
        public bool DebugBuild { get; set; }

        [JsonPropertyName("v")]
        public string ApplicationVersion { get; set; } = null!;

        [JsonPropertyName("e")]
        public string EventName { get; set; } = string.Empty;

        /// <summary>
        /// Null means no percentage was set.
        /// </summary>
        [JsonPropertyName("sp")]
        public byte? SamplingPercentage { get; set; } = null;
    }
}
