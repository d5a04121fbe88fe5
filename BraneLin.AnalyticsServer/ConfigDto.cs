/*
 * Holds client configuration: an expiry time, an event sampling percentage, and separate settings
 * for non-fatal and fatal errors, each an ErrorConfigDto.
 */
using System;
using System.Text.Json.Serialization;

namespace BraneLin.AnalyticsServer.Dto
{
    public class ConfigDto
    {
        [JsonPropertyName("vu")]
        public DateTime ConfigValidUntilDateTimeUtc { get; set; }

        [JsonPropertyName("es")]
        public byte EventSamplingPercentage { get; set; }

        [JsonPropertyName("ne")]
        public required ErrorConfigDto NonFatalErrorConfig { get; set; }

        [JsonPropertyName("fe")]
        public required ErrorConfigDto FatalErrorConfig { get; set; }
    }
}
