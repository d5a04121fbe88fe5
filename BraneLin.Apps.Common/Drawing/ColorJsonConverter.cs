/*
 * Serializes Color as a JSON string, writing it with ToHexString and reading it back through
 * FromHexString.
 */
using System.Text.Json;
using System.Text.Json.Serialization;
using BraneLin.Apps.Common.Extensions;

namespace BraneLin.Apps.Common.Drawing;

public class ColorJsonConverter : JsonConverter<Color>
{
    public override Color Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        // Expects a string token; the text is passed unchanged to FromHexString.
        return reader.GetString().FromHexString();
    }

    public override void Write(Utf8JsonWriter writer, Color colorValue, JsonSerializerOptions options)
    {
        writer.WriteStringValue(colorValue.ToHexString());
    }
}
