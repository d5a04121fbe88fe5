/*
 * Round-trips an object as XML: serializes U without an XML declaration, sends it as text/xml
 * through CalendarHttpClient with the given credential, and deserializes the response body into T.
 */
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using BraneLin.Apps.Common.Serialization;

namespace XCalendarApp.Common.Net
{
    public class XmlHttpWebRequest
    {
        public static async Task<T> Execute<T, U>(CancellationToken cancellationToken, XHttpClientRequirements httpClientRequirements, string url, HttpMethod httpMethod, HttpCredential serverCredential, U obj)
        {
            var stringBuilder = new StringBuilder();
            var xmlWriterSettings = new XmlWriterSettings { OmitXmlDeclaration = true, Encoding = Encoding.UTF8, Async = true };
            string requestContent;

            // The writer is disposed before the builder is read, which flushes all serialized
            // output into it.
            using (var writer = XmlWriter.Create(stringBuilder, xmlWriterSettings))
            {
                Serializers.GetXmlSerializer(typeof(U)).Serialize(writer, obj);
            }

            requestContent = stringBuilder.ToString();

            var request = new CalendarHttpClient(httpClientRequirements, "text/xml", serverCredential);
            var responseContent = (await request.ExecuteRequest(cancellationToken, url, httpMethod, requestContent)).ResponseContent;
            return await Serializers.DeserializeXmlASync<T>(responseContent);
        }
    }
}
