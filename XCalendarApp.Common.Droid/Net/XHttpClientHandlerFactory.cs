/*
 * Builds the HTTP message handler for a request from requirement flags, credentials and a redirect
 * setting. Before choosing, it sets the ServicePointManager certificate callback from
 * ApplicationSettings. That callback is a static setting shared by the whole process.
 */
using System.Net.Http;
using System.Net.Security;
using XAndroidNet = Xamarin.Android.Net;
using System.Security.Cryptography.X509Certificates;
using XCalendarApp.Common.Net;
using System.Net;
using XCalendarApp.Common.Settings;

namespace XCalendarApp.Common.Droid.Net
{
	public class XHttpClientHandlerFactory : IXHttpClientHandlerFactory
	{
		public HttpMessageHandler CreateHttpHandler(XHttpClientRequirements httpClientRequirements, HttpCredential serverCredential, bool allowAutoRedirect, bool ignoreServerCertificateErrors)
		{
			// With validation on, the callback is cleared so default checks apply; with it off, a
			// callback that accepts every certificate is installed.
			if (ApplicationSettings.Instance.ValidateCertificates)
			{
				ServicePointManager.ServerCertificateValidationCallback = null;
			}
            else
            {
				ServicePointManager.ServerCertificateValidationCallback = (object sender, X509Certificate certificate, X509Chain chain, SslPolicyErrors sslPolicyErrors) =>
				{
					return true;
				};
			}

            // Either the UseCookies or the DecompressGZip flag selects the managed
            // HttpClientHandler; with neither, the Android native handler is used. Both disable
            // cookies and decompress GZip.
            if ((httpClientRequirements & XHttpClientRequirements.UseCookies) > 0
				|| (httpClientRequirements & XHttpClientRequirements.DecompressGZip) > 0)
			{
				var handler = new HttpClientHandler()
				{
					UseCookies = false,
					AutomaticDecompression = DecompressionMethods.GZip,
					AllowAutoRedirect = allowAutoRedirect,
				};

				if (serverCredential != null)
				{
					handler.Credentials = new NetworkCredential(serverCredential.UserName, serverCredential.Password, serverCredential.Domain);
				}

				return handler;
			}
			else
			{
				return new XAndroidNet.AndroidClientHandler()
				{
					Credentials = serverCredential != null ? new NetworkCredential(serverCredential.UserName, serverCredential.Password, serverCredential.Domain) : null,
					UseCookies = false,
					AutomaticDecompression = DecompressionMethods.GZip,
					AllowAutoRedirect = allowAutoRedirect,
				};
			}
		}
	}
}
