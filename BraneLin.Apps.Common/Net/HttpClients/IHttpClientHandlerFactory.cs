/*
 * Contract for building the HttpMessageHandler behind an HTTP client, shaped by the caller's
 * requirements.
 */
using System.Net.Http;
using BraneLin.Apps.Common.Net.Types;

namespace BraneLin.Apps.Common.Net.HttpClients
{
    public interface IHttpClientHandlerFactory
    {
        /// <summary>
        /// If the optional arguments are left out, no credential is passed and automatic redirects
        /// are off.
        /// </summary>
        HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements,
            HttpCredential serverCredential = null, bool allowAutoRedirect = false);
    }
}
