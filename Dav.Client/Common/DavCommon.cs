/*
 * Wraps an IConnection so callers can send a WebDAV request either as an XElement body or as raw
 * text, and supplies shared Depth header dictionaries.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using System.Xml.Linq;


namespace Dav.Client.Common
{
    public class DavCommon
    {
        /// <summary>
        /// Shared static dictionaries passed as the headers argument; Depth 0 asks about the target
        /// resource only, Depth 1 adds its direct children.
        /// </summary>
        public static readonly Dictionary<string, string> Depth0 = new Dictionary<string, string>() { { "Depth", "0" } };
        public static readonly Dictionary<string, string> Depth1 = new Dictionary<string, string>() { { "Depth", "1" } };


        IConnection connection;

        public DavCommon(IConnection connection)
        {
            this.connection = connection;
        }

        public Task<XHttpWebResponse> Request(Uri url, string method, XElement content, Dictionary<string, string> headers = default(Dictionary<string, string>))
        {
            // An XML declaration is prepended to the element's text and the body is sent as
            // text/xml.
            var requestContent = "<?xml version=\"1.0\" encoding=\"UTF-8\"?>\r\n" + content.ToString();

            return Request(url, method, DavContentType.TextXml, requestContent, headers);
        }

        public async Task<XHttpWebResponse> Request(Uri url, string method = DavRequestType.GET, string contentType = null, string requestContent = null, Dictionary<string, string> headers = null)
        {

            return await connection.Request(url, method, contentType, requestContent, headers);
        }
    }

    class DavContentType
    {
        public const string TextCalendar = "text/calendar";
        public const string TextXml = "text/xml";
    }
}
