/*
 * Wraps a value of type T for XML round trips: Serialize writes it to a string, Deserialize reads
 * one back, and Copy chains both to produce a separate object graph. One XmlSerializer per closed
 * type is built once and shared by all calls.
 */
namespace XCalendarApp.ProviderBase
{
    using System.IO;
    using System.Text;
    using System.Xml.Serialization;
    
    public class DebugAppointment<T>
    {
        private static XmlSerializer serializer = new XmlSerializer(typeof(DebugAppointment<T>));

        public T Data { get; set; }
        
        public DebugAppointment<T> Copy()
        {
            return Deserialize(this.Serialize());
        }
        
        public string Serialize()
        {
            var sb = new StringBuilder();
            using (var textWriter = new StringWriter(sb))
            {
                serializer.Serialize(textWriter, this);
            }
        
            return sb.ToString();
        }
        
        public static DebugAppointment<T> Deserialize(string input)
        {
            using (var textReader = new StringReader(input))
            {
                return (DebugAppointment<T>)serializer.Deserialize(textReader);
            }
        }
    }
}
