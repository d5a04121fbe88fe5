/*
 * Holds the HTTP method strings passed as the method argument of DavCommon.Request, including the
 * WebDAV verbs PROPFIND and REPORT.
 */
namespace Dav.Client.Common
{
    class DavRequestType
    {
        public const string GET = "GET";
        public const string PUT = "PUT";
        public const string REPORT = "REPORT";
        public const string PROPFIND = "PROPFIND";
        public const string OPTIONS = "OPTIONS";
        public const string MKCALENDAR = "MKCALENDAR";
        public const string DELETE = "DELETE";
    }
}
