/*
 * Converts events to and from compact JSON using one shared options object that writes enums by
 * name. Queue records store this text, and readers turn it back into the event type.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace PrideTia.Apps.EventStore;

public class EventSerializer
{
    private static readonly JsonSerializerOptions _serializeOptions = new()
    {
        WriteIndented = false,
        Converters =
        {
            new JsonStringEnumConverter()
        }
    };
    internal static string Serialize<TEvent>(TEvent evt)
        where TEvent:class
        => JsonSerializer.Serialize(evt,_serializeOptions);
    public static TEvent Deserialize<TEvent>(string json)
        where TEvent : class
        => JsonSerializer.Deserialize<TEvent>(json,_serializeOptions);
}
