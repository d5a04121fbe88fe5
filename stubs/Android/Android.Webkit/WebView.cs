// Stands in for Mono.Android's Android.Webkit: a WebView without a renderer. LoadUrl fetches the page with
// HttpClient (cookies in CookieManager.Instance) on a background thread and reports to its WebViewClient on the
// UI thread, as Android does: OnPageStarted, then for an HTTP redirect ShouldOverrideUrlLoading with the new URL
// (followed by the view itself when the client returns false), and OnPageFinished once a page (or a URL of a
// scheme other than http/https, e.g. an OAuth redirect URL) is reached. Host hooks: Url, Html, History.
using System.Net;
using System.Net.Http;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Android.Widget;

namespace Android.Webkit
{
    public enum CacheModes
    {
        Default = -1,
        NoCache = 2
    }

    public interface IWebResourceRequest
    {
        Android.Net.Uri Url { get; }
    }

    public class WebSettings : Java.Lang.Object
    {
        public bool JavaScriptEnabled { get; set; }
        public CacheModes CacheMode { get; set; } = CacheModes.Default;
        public bool AppCacheEnabled { get; private set; }

        public void SetAppCacheEnabled(bool flag) { AppCacheEnabled = flag; }
    }

    public sealed class CookieManager : Java.Lang.Object
    {
        private CookieManager() { }

        public static CookieManager Instance { get; } = new CookieManager();

        internal CookieContainer Cookies { get; private set; } = new CookieContainer();

        public void RemoveAllCookie() { Cookies = new CookieContainer(); }
    }

    public class WebViewClient : Java.Lang.Object
    {
        public WebViewClient() { }

        public virtual void OnPageStarted(WebView view, string url, Bitmap favicon) { }

        public virtual void OnPageFinished(WebView view, string url) { }

        [Obsolete]
        public virtual bool ShouldOverrideUrlLoading(WebView view, string url) => false;

        public virtual bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
#pragma warning disable CS0618
            return ShouldOverrideUrlLoading(view, request.Url.ToString());
#pragma warning restore CS0618
        }
    }

    public class WebView : AbsoluteLayout
    {
        private const int MaxRedirects = 20;
        private WebViewClient _client = new WebViewClient();
        private int _navigation;

        public WebView(Context context) : base(context) { }

        public WebView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public WebSettings Settings { get; } = new WebSettings();

        /// <summary>The URL of the page shown (or being loaded).</summary>
        public string Url { get; private set; }

        /// <summary>Host hook: the content of the page shown (null for a URL that has none).</summary>
        public string Html { get; private set; }

        /// <summary>Host hook: the URLs loaded, in order.</summary>
        public List<string> History { get; } = new List<string>();

        public void SetWebViewClient(WebViewClient client) { _client = client ?? new WebViewClient(); }

        public void ClearCache(bool includeDiskFiles) { }

        public void ClearHistory() { lock (History) History.Clear(); }

        public void ClearFormData() { }

        public void LoadUrl(string url)
        {
            var navigation = Interlocked.Increment(ref _navigation);
            Post(() => Start(url, navigation, 0));
        }

        private void Start(string url, int navigation, int redirects)
        {
            if (navigation != _navigation) return;
            Url = url;
            Html = null;
            lock (History) History.Add(url);
            _client.OnPageStarted(this, url, null);
            var scheme = Android.Net.Uri.Parse(url).Scheme;
            if (scheme != "http" && scheme != "https")
            {
                // No page for other schemes (Android shows net::ERR_UNKNOWN_URL_SCHEME); the load still finishes.
                _client.OnPageFinished(this, url);
                return;
            }
            Task.Run(() => Fetch(url)).ContinueWith(t => Looper.MainLooper.Post(_ => Arrived(url, t, navigation, redirects), null));
        }

        private static async Task<(HttpStatusCode Status, string Location, string Body)> Fetch(string url)
        {
            using var handler = new HttpClientHandler { AllowAutoRedirect = false, UseCookies = true, CookieContainer = CookieManager.Instance.Cookies };
            using var client = new HttpClient(handler);
            client.DefaultRequestHeaders.UserAgent.ParseAdd("Mozilla/5.0 (Linux; Android 14) AppleWebKit/537.36 (KHTML, like Gecko) Version/4.0 Chrome/120.0 Mobile Safari/537.36");
            using var response = await client.GetAsync(url);
            var location = response.Headers.Location;
            var target = location == null ? null : (location.IsAbsoluteUri ? location.OriginalString : new System.Uri(new System.Uri(url), location).ToString());
            return (response.StatusCode, target, await response.Content.ReadAsStringAsync());
        }

        private void Arrived(string url, Task<(HttpStatusCode Status, string Location, string Body)> fetched, int navigation, int redirects)
        {
            if (navigation != _navigation) return;
            if (fetched.IsFaulted)
            {
                _client.OnPageFinished(this, url);
                return;
            }
            var (status, location, body) = fetched.Result;
            if ((int)status >= 300 && (int)status < 400 && location != null && redirects < MaxRedirects)
            {
                var request = new Request(Android.Net.Uri.Parse(location));
                if (!_client.ShouldOverrideUrlLoading(this, request)) Start(location, navigation, redirects + 1);
                return;
            }
            Html = body;
            _client.OnPageFinished(this, url);
        }

        private sealed class Request : Java.Lang.Object, IWebResourceRequest
        {
            public Request(Android.Net.Uri url) { Url = url; }

            public Android.Net.Uri Url { get; }
        }
    }
}
