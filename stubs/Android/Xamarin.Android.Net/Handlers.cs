// Stands in for Xamarin.Android.Net's AndroidClientHandler and AndroidMessageHandler (HTTP through Android's
// network stack): here they send through .NET's own stack with the same settings.
using System.Net;
using System.Net.Http;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;

namespace Xamarin.Android.Net
{
    public class AndroidClientHandler : HttpClientHandler
    {
        public AndroidClientHandler() { }
    }

    public class AndroidMessageHandler : HttpMessageHandler
    {
        private HttpMessageInvoker _inner;

        public AndroidMessageHandler() { }

        public Func<HttpRequestMessage, X509Certificate2, X509Chain, SslPolicyErrors, bool> ServerCertificateCustomValidationCallback { get; set; }
        public bool UseCookies { get; set; } = true;
        public DecompressionMethods AutomaticDecompression { get; set; }
        public bool AllowAutoRedirect { get; set; } = true;

        private static int _inFlight;

        /// <summary>Host hook: the requests sent and not yet answered (the app is busy while there are any).</summary>
        public static int InFlight => Volatile.Read(ref _inFlight);

        /// <summary>The settings are taken when the first request is sent.</summary>
        protected override async Task<HttpResponseMessage> SendAsync(HttpRequestMessage request, CancellationToken cancellationToken)
        {
            _inner ??= new HttpMessageInvoker(new HttpClientHandler
            {
                UseCookies = UseCookies,
                AutomaticDecompression = AutomaticDecompression,
                AllowAutoRedirect = AllowAutoRedirect,
                ServerCertificateCustomValidationCallback = ServerCertificateCustomValidationCallback
            });
            Interlocked.Increment(ref _inFlight);
            try
            {
                return await _inner.SendAsync(request, cancellationToken);
            }
            finally
            {
                Interlocked.Decrement(ref _inFlight);
            }
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing) _inner?.Dispose();
            base.Dispose(disposing);
        }
    }
}
