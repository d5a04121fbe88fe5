/*
 * JSON encoding and decoding with Newtonsoft.Json, using the serializer returned by
 * Serializers.GetJsonSerializer. The synchronous methods work on strings; the async variants run
 * the same work through ApplicationResponsiveness.RunInBackground and pass the result back through
 * a local captured by the lambda. Encoding sets ISO date format, unspecified time-zone handling,
 * omitted nulls and no indentation on the serializer, while decoding uses the serializer exactly
 * as returned.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Formatting = Newtonsoft.Json.Formatting;
using XCalendarApp.Common.Responsiveness;
using BraneLin.Apps.Common.Serialization;

namespace XCalendarApp.Common.Json
{
    public class JsonUtility
    {
        public static async Task<T> DecodeJsonASync<T>(string jsonString)
        {
            // Written by the background lambda and read only after the await completes.
            T result = default(T);
            await ApplicationResponsiveness.RunInBackground(
                () =>
                {
                    result = DecodeJson<T>(jsonString);
                }, "DecodeJsonASync");
            return result;
        }

        public static async Task<T> DecodeJsonASync<T>(Stream stream)
        {
            T result = default(T);
            await ApplicationResponsiveness.RunInBackground(
                () =>
                {
                    var serializer = Serializers.GetJsonSerializer();
                    // Disposing the StreamReader also disposes the caller's stream, so the stream
                    // cannot be used again after this call.
                    using (var sr = new StreamReader(stream))
                    {
                        using (JsonReader reader = new JsonTextReader(sr))
                        {
                            result = serializer.Deserialize<T>(reader);
                        }
                    }
                }, "DecodeJsonASync");
            return result;
        }

        public static async Task<string> EncodeJsonASync(object o)
        {
            string result = null;
            // Delegates to the synchronous EncodeJson on the background path, so both produce
            // identical text.
            await ApplicationResponsiveness.RunInBackground(
                () =>
                {
                    result = EncodeJson(o);
                }, "EncodeJsonASync");
            return result;
        }

        public static async Task EncodeJsonASync(object o, Stream stream)
        {
            await ApplicationResponsiveness.RunInBackground(
                () =>
                {
                    var serializer = Serializers.GetJsonSerializer();
                    // Dates are written in ISO 8601 without changing their Kind, null members are
                    // omitted and the output has no indentation.
                    serializer.DateFormatHandling = DateFormatHandling.IsoDateFormat;
                    serializer.DateTimeZoneHandling = DateTimeZoneHandling.Unspecified;
                    serializer.NullValueHandling = NullValueHandling.Ignore;
                    serializer.Formatting = Formatting.None;
                    // Disposing the StreamWriter also closes the caller's stream once the JSON has
                    // been written.
                    using (var sw = new StreamWriter(stream))
                    {
                        using (JsonWriter writer = new JsonTextWriter(sw))
                        {
                            serializer.Serialize(writer, o);
                            // Flushing both the JSON writer and the StreamWriter pushes all
                            // buffered text into the stream before the using blocks close it.
                            writer.Flush();
                            sw.Flush();
                        }
                    }
                }, "EncodeJsonASync");
        }

        public static string EncodeJson(object o)
        {
            var serializer = Serializers.GetJsonSerializer();
            serializer.DateFormatHandling = DateFormatHandling.IsoDateFormat;
            serializer.DateTimeZoneHandling = DateTimeZoneHandling.Unspecified;
            serializer.NullValueHandling = NullValueHandling.Ignore;
            serializer.Formatting = Formatting.None;
            using (var sw = new StringWriter())
            {
                using (JsonWriter writer = new JsonTextWriter(sw))
                {
                    serializer.Serialize(writer, o);
                    writer.Flush();
                    sw.Flush();
                    // Read inside the using blocks after both flushes, so the complete text is
                    // captured.
                    return sw.ToString();
                }
            }
        }

        public static T DecodeJson<T>(string jsonString)
        {
            // Uses the serializer without the date and null options that EncodeJson sets;
            // malformed text throws from the reader.
            var serializer = Serializers.GetJsonSerializer();
            using (var sr = new StringReader(jsonString))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize<T>(reader);
            }
        }

        /// <summary>
        /// Non-generic form for a Type known only at run time; the caller casts the returned
        /// object.
        /// </summary>
        public static Object DecodeJson(string jsonString, Type type)
        {
            var serializer = Serializers.GetJsonSerializer();
            using (var sr = new StringReader(jsonString))
            using (JsonReader reader = new JsonTextReader(sr))
            {
                return serializer.Deserialize(reader, type);
            }
        }

    }
}
