/*
 * Pairs a response body string with its HeaderCollection; DavCommon.Request returns it and callers
 * parse ResponseContent as XML.
 */
namespace Dav.Client.Common
{
    public class XHttpWebResponse
    {
        public string ResponseContent;
        public HeaderCollection ResponseHeaders;

        public XHttpWebResponse(string responseContent, HeaderCollection responseHeaders)
        {
            this.ResponseContent = responseContent;
            this.ResponseHeaders = responseHeaders;
        }
    }
}
