/*
 * Holds settings for one kind of error: a sampling percentage and flags for including stack traces
 * and IntelliTrace events.
 */
using System.Text.Json.Serialization;

namespace BraneLin.AnalyticsServer.Dto
{
    public class ErrorConfigDto
    {
        [JsonPropertyName("sp")]
        public byte SamplingPercentage { get; set; }

        [JsonPropertyName("ls")]
        public bool LogStackTrace { get; set; }

        [JsonPropertyName("li")]
        public bool LogIntelliTrace { get; set; }
    }
}
