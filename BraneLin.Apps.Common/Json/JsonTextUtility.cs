/*
 * Wraps System.Text.Json with fixed options: encoding includes public fields, omits null members
 * and writes compact text, while decoding matches names case-insensitively and accepts enums as
 * names.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace BraneLin.Apps.Common.Json
{
    public static class JsonTextUtility
    {
        private static readonly JsonSerializerOptions _serializeOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            DefaultIgnoreCondition = JsonIgnoreCondition.WhenWritingNull,
            PropertyNameCaseInsensitive = true,
            WriteIndented = false
        };

        private static readonly JsonSerializerOptions _deserializeOptions = new JsonSerializerOptions
        {
            IncludeFields = true,
            PropertyNameCaseInsensitive = true,
            Converters = { new JsonStringEnumConverter() }
        };

        public static string Encode<T>(T obj)
        {
            return JsonSerializer.Serialize(obj, _serializeOptions);
        }

        public static T Decode<T>(string json)
        {
            // Enums are written as numbers because only decoding has the string enum converter;
            // JSON "null" decodes to null despite the non-null return type.
            return JsonSerializer.Deserialize<T>(json, _deserializeOptions)!;
        }
    }
}
