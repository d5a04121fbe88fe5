/*
 * Header names used for lookups in HeaderCollection, which ignores case.
 */
namespace Dav.Client.Common
{
    public class HttpHeader
    {
        public const string DAV = "DAV";
        public const string Allow = "Allow";
        public const string IfNoneMatch = "If-None-Match";
    }
}
