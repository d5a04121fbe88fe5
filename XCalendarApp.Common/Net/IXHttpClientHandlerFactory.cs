/*
 * Platform factory for an HttpClient message handler. The handler is shaped by requirement flags,
 * a server credential, redirect following, and whether certificate errors are ignored.
 */
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Logging;

namespace XCalendarApp.Common.Net
{
  public interface IXHttpClientHandlerFactory
  {
    HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements, HttpCredential serverCredential, bool allowAutoRedirect, bool ignoreServerCertificateErrors);
  }
}
