using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading.Tasks;
using System.Xml.Serialization;
using Newtonsoft.Json;

namespace BraneLin.Apps.Common.Serialization
{
    /// <summary>
    /// XML and JSON serializer helpers. Building an XmlSerializer is costly, so one per type is
    /// kept and reused; XML is always written and read as the declared type T.
    /// </summary>
    public static class Serializers
    {
        private static readonly ConcurrentDictionary<Type, XmlSerializer> xmlSerializers = new ConcurrentDictionary<Type, XmlSerializer>();

        public static XmlSerializer GetXmlSerializer(Type type)
        {
            return xmlSerializers.GetOrAdd(type, t => new XmlSerializer(t));
        }

        /// <summary>
        /// Builds the serializer for T ahead of its first use.
        /// </summary>
        public static void PreloadSerializeXml<T>()
        {
            GetXmlSerializer(typeof(T));
        }

        public static string SerializeXml<T>(T obj)
        {
            using (var writer = new StringWriter())
            {
                GetXmlSerializer(typeof(T)).Serialize(writer, obj);
                return writer.ToString();
            }
        }

        public static T DeserializeXml<T>(string xml)
        {
            using (var reader = new StringReader(xml))
            {
                return (T)GetXmlSerializer(typeof(T)).Deserialize(reader);
            }
        }

        public static Task<T> DeserializeXmlASync<T>(string xml)
        {
            return Task.Run(() => DeserializeXml<T>(xml));
        }

        /// <summary>
        /// A new serializer on every call, so settings one caller changes do not reach another.
        /// </summary>
        public static JsonSerializer GetJsonSerializer()
        {
            return JsonSerializer.Create();
        }
    }
}
