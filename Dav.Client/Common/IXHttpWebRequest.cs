/*
 * Declares a contract for sending an HTTP request with a body and extra headers, awaiting its
 * response.
 */
using System;
using System.Threading.Tasks;

namespace Dav.Client.Common {
    public interface IXHttpWebRequest {
        System.Collections.Generic.Dictionary<string, string> RequestHeaders {
            get;
        }
        /// <summary>
        /// The method is a plain string, so any HTTP verb name can be passed.
        /// </summary>
        Task<XHttpWebResponse> Request(Uri url, string method, string contentType, string requestContent);
    }
}
