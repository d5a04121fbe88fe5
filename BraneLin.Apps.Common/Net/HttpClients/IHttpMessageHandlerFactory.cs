using BraneLin.Apps.Common.Net.Types;
using System.Net.Http;

namespace BraneLin.Apps.Common.Net.HttpClients;

/// <summary>
/// This allows each platform specific implementation to create a suitably configured
/// HttpMessageHandler
/// </summary>
public interface IHttpMessageHandlerFactory
{
	/// <summary>
	/// Each platform builds its own handler from the requirement flags, the server credential and
	/// the redirect setting.
	/// </summary>
	HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements, HttpCredential serverCredential, bool allowAutoRedirect);
}
