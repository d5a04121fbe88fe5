/*
 * Sends one HTTP request with a method, body, content type and optional headers, and returns the
 * response asynchronously.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Dav.Client.Common
{
    public interface IConnection
    {
        Task<XHttpWebResponse> Request(Uri url, string method,
            string contentType, string requestContent, Dictionary<string, string> requestHeaders = null);
    }
}
