/*
 * Holds one IntelliTrace event attached to an ErrorDto: a timestamp and a message, under
 * one-letter JSON keys.
 */
using System;
using System.Text.Json.Serialization;

namespace BraneLin.AnalyticsServer.Dto
{
    public class IntelliTraceEventDto
    {
        [JsonPropertyName("t")]
        public DateTime TraceEventTimeUtc { get; set; }

        [JsonPropertyName("m")]
        public string TraceMessage { get; set; } = string.Empty;
    }
}
