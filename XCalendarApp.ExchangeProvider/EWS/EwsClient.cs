/*
 * Sends Exchange Web Services operations and returns their typed answers. Every public operation
 * method passes its request to Execute. Execute writes a SOAP envelope with CreateEnvelope, posts
 * it through a client from the injected factory using the scope's credentials plus a Basic header,
 * and reads the typed answer back with ReadBody. The context objects are taken from their
 * accessors once, at construction, but their properties are read again on each call.
 */
using System;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Types;
using BraneLin.Apps.Common.Scopes.ContextAccessor;
using BraneLin.Apps.Common.Scopes.Contexts;

namespace XCalendarApp.ExchangeProvider.EWS
{
    /// <summary>
    /// Calls Exchange Web Services operations of the scope's account: each request is posted as a
    /// SOAP 1.1 envelope to the EWS url, with Basic credentials, and the answer is read from the
    /// envelope's body. HTTP failures leave as HttpException (with the status code when the
    /// server answered).
    /// </summary>
    public class EwsClient
    {
        private const string SoapNamespace = "http://schemas.xmlsoap.org/soap/envelope/";

        // MeetingTimeZone, which the provider reads and writes, belongs to this schema version.
        private const string RequestServerVersion = "Exchange2007_SP1";

        /// <summary>
        /// Built once and shared by every serialization. It binds the same t and m prefixes that
        /// CreateEnvelope declares on the envelope, and supplying it replaces the xsi and xsd
        /// declarations XmlSerializer adds by default.
        /// </summary>
        private static readonly XmlSerializerNamespaces Namespaces = CreateNamespaces();

        private readonly ICancellationContext _cancellationContext;
        private readonly EwsClientSecurityInfoContext _securityInfoContext;
        private readonly OneHttpClientFactory _oneHttpClientFactory;

        public EwsClient(IContextAccessor<ICancellationContext> cancellationContextAccessor,
            IContextAccessor<EwsClientSecurityInfoContext> securityInfoContextAccessor,
            OneHttpClientFactory oneHttpClientFactory)
        {
            // Accessor values are read once here, but the context objects stay referenced, so
            // their properties are read when a request is made, not at construction.
            _cancellationContext = cancellationContextAccessor.Value;
            _securityInfoContext = securityInfoContextAccessor.Value;
            _oneHttpClientFactory = oneHttpClientFactory;
        }

        /// <summary>
        /// The EWS url the requests are posted to.
        /// </summary>
        public string Url => _securityInfoContext.Url;

        public Task<CreateItemResponseType> CreateItem(CreateItemType request) => Execute<CreateItemResponseType>(request);

        public Task<DeleteItemResponseType> DeleteItem(DeleteItemType request) => Execute<DeleteItemResponseType>(request);

        public Task<FindFolderResponseType> FindFolder(FindFolderType request) => Execute<FindFolderResponseType>(request);

        public Task<GetItemResponseType> GetItem(GetItemType request) => Execute<GetItemResponseType>(request);

        public Task<GetUserOofSettingsResponse> GetUserOofSettings(GetUserOofSettingsRequest request) => Execute<GetUserOofSettingsResponse>(request);

        public Task<ResolveNamesResponseType> ResolveNames(ResolveNamesType request) => Execute<ResolveNamesResponseType>(request);

        public Task<SubscribeResponseType> Subscribe(SubscribeType request) => Execute<SubscribeResponseType>(request);

        public Task<SyncFolderItemsResponseType> SyncFolderItems(SyncFolderItemsType request) => Execute<SyncFolderItemsResponseType>(request);

        public Task<UnsubscribeResponseType> Unsubscribe(UnsubscribeType request) => Execute<UnsubscribeResponseType>(request);

        public Task<UpdateItemResponseType> UpdateItem(UpdateItemType request) => Execute<UpdateItemResponseType>(request);

        private async Task<TResponse> Execute<TResponse>(object request)
        {
            // A new credential and HTTP client are made for each request from the current context
            // values, so UserName, Password or Domain changed between calls take effect on the
            // next call.
            var credential = new HttpCredential(_securityInfoContext.UserName, _securityInfoContext.Password, _securityInfoContext.Domain);
            var client = _oneHttpClientFactory.Create(XHttpClientRequirements.ServerCredentialAndNtlm, "text/xml", credential);

            // The Basic header is sent alongside the credential given to the client, and the
            // scope's cancellation token is passed on.
            var response = await client.ExecuteRequest(_cancellationContext.CancellationToken, Url, HttpMethod.Post,
                CreateEnvelope(request), GetBasicAuthorization());

            return ReadBody<TResponse>(response.ResponseContent);
        }

        /// <summary>
        /// A domain is sent in front of the user name, e.g. "CONTOSO\user".
        /// </summary>
        private string GetBasicAuthorization()
        {
            // A null or empty Domain sends the bare user name: user "user", password "pw" and no
            // domain give "user:pw", sent as "Basic dXNlcjpwdw==". A null Password is concatenated
            // as empty, giving "user:".
            var userName = string.IsNullOrEmpty(_securityInfoContext.Domain)
                ? _securityInfoContext.UserName
                : _securityInfoContext.Domain + "\\" + _securityInfoContext.UserName;
            return "Basic " + Convert.ToBase64String(Encoding.UTF8.GetBytes(userName + ":" + _securityInfoContext.Password));
        }

        private static XmlSerializerNamespaces CreateNamespaces()
        {
            var namespaces = new XmlSerializerNamespaces();
            namespaces.Add("t", EwsNamespaces.Types);
            namespaces.Add("m", EwsNamespaces.Messages);
            return namespaces;
        }

        /// <summary>
        /// Writes the envelope with the t:RequestServerVersion header and the request as body.
        /// </summary>
        private static string CreateEnvelope(object request)
        {
            // The inner writer must be disposed, which flushes its buffered output, before
            // ToString reads the text; that is why ToString sits outside the inner using.
            using (var stringWriter = new StringWriter(CultureInfo.InvariantCulture))
            {
                // A StringWriter reports UTF-16 as its encoding, so a declaration would name
                // utf-16; omitting it makes the text start at <soap:Envelope.
                using (var writer = XmlWriter.Create(stringWriter, new XmlWriterSettings { OmitXmlDeclaration = true }))
                {
                    writer.WriteStartElement("soap", "Envelope", SoapNamespace);
                    writer.WriteAttributeString("xmlns", "t", null, EwsNamespaces.Types);
                    writer.WriteAttributeString("xmlns", "m", null, EwsNamespaces.Messages);

                    writer.WriteStartElement("Header", SoapNamespace);
                    writer.WriteStartElement("RequestServerVersion", EwsNamespaces.Types);
                    writer.WriteAttributeString("Version", RequestServerVersion);
                    writer.WriteEndElement();
                    writer.WriteEndElement();

                    writer.WriteStartElement("Body", SoapNamespace);
                    // The serializer is made for the request's runtime type, so the root element's
                    // name and namespace come from that class's XmlRoot, e.g. m:DeleteItem for
                    // DeleteItemType. The writer is already inside Body, so only that request
                    // element is written.
                    new XmlSerializer(request.GetType()).Serialize(writer, request, Namespaces);
                    writer.WriteEndElement();

                    writer.WriteEndElement();
                }
                return stringWriter.ToString();
            }
        }

        /// <summary>
        /// Reads the first element inside the envelope's body as TResponse.
        /// </summary>
        private static TResponse ReadBody<TResponse>(string responseContent)
        {
            using (var reader = XmlReader.Create(new StringReader(responseContent)))
            {
                // Moves to the soap:Body start tag. Read then steps past it, and MoveToContent
                // skips whitespace and comments, leaving the reader on Body's first child element.
                reader.ReadToFollowing("Body", SoapNamespace);
                reader.Read();
                reader.MoveToContent();
                // That element must carry TResponse's XmlRoot name, e.g. m:GetItemResponse for
                // GetItemResponseType; any other first element makes Deserialize throw
                // InvalidOperationException.
                return (TResponse)new XmlSerializer(typeof(TResponse)).Deserialize(reader);
            }
        }
    }
}
