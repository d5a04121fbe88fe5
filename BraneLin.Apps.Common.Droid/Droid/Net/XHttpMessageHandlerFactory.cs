/*
 * Chooses and configures the HTTP handler for a client from its requirement flags and credential.
 * Requests that need custom methods or NTLM, or that carry a server credential, get a
 * SocketsHttpHandler. All others get the native AndroidMessageHandler. Both handlers have cookies
 * off, GZip decompression on, and redirects as the caller asks.
 */
using System.Net;
using System.Net.Http;
using BraneLin.Apps.Common.Net.HttpClients;
using BraneLin.Apps.Common.Net.Settings;
using BraneLin.Apps.Common.Net.Types;
using Xamarin.Android.Net;

namespace BraneLin.Apps.Common.Droid.Net
{
	public class XHttpMessageHandlerFactory : IHttpMessageHandlerFactory
	{
		public HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements, HttpCredential serverCredential, bool allowAutoRedirect)
		{
			// Each flag is tested by masking. For example, requirements of HttpCustomMethods alone
			// give a nonzero AND and pick the sockets handler, even when serverCredential is null.
			if ((httpClientRequirements & XHttpClientRequirements.HttpCustomMethods) > 0 ||
				 (httpClientRequirements & XHttpClientRequirements.ServerCredentialAndNtlm) > 0 ||
				 serverCredential != null)
			{
				var handler = new SocketsHttpHandler()
				{
					UseCookies = false,
					AutomaticDecompression = DecompressionMethods.GZip,
					AllowAutoRedirect = allowAutoRedirect
				};

				if (!NetworkSettings.Instance.ValidateCertificates)
				{
					handler.SslOptions = new System.Net.Security.SslClientAuthenticationOptions() { RemoteCertificateValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true };
				}

				if (serverCredential is not null)
				{
					handler.Credentials = new NetworkCredential(serverCredential.UserName, serverCredential.Password, serverCredential.Domain);
				}

				return handler;
			}
			else
			{
				var handler = new AndroidMessageHandler()
				{ 
					ServerCertificateCustomValidationCallback = null,
					UseCookies = false, 
					AutomaticDecompression = DecompressionMethods.GZip,
					AllowAutoRedirect = allowAutoRedirect 
				};

				if (!NetworkSettings.Instance.ValidateCertificates)
				{
					handler.ServerCertificateCustomValidationCallback = (sender, certificate, chain, sslPolicyErrors) => true;
				}

				return handler;
			}
		}
	}
}
