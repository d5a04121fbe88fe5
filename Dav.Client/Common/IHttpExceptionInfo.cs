/*
 * Exposes the HTTP status code, which may be absent, and the response body of a failed request.
 */
using System.Net;

namespace Dav.Client.Common
{
    public interface IHttpExceptionInfo
    {
        HttpStatusCode? StatusCode { get; }
        string ResponseData { get; }
    }
}
