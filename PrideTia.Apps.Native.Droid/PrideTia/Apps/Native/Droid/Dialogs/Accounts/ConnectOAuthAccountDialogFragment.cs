/*
 * Runs an OAuth sign-in inside an embedded WebView. OnCreateView prepares a WebView with cache,
 * history, form data and cookies cleared, loads the sign-in URL from the view model, then binds
 * IsBusy to the WebView's visibility. A nested WebViewClient keeps all navigation inside the
 * WebView and reports page starts and finishes. The fragment forwards these to the view model as
 * navigation commands, handing over the finished page's URL. The view model subscription is
 * removed in OnDestroyView.
 */
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Webkit;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using System.ComponentModel;

using Uri = Android.Net.Uri;
using Android.Graphics;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts;

public class ConnectOAuthAccountDialogFragment : DialogFragmentBase<ConnectOAuthAccountDialogVM>
{
    private WebView webView;

    public ConnectOAuthAccountDialogFragment()
        : base(Resource.Layout.DialogConnectOAuthAccount, true, true)
    {
    }

    public override void OnCreateView()
    {
        try
        {
            // The client must be attached before LoadUrl, because page start and finish are
            // reported only through it.
            CreateView();
            var url = ViewModel.GetSignInUrl();

            webView.LoadUrl(url);
            SetDataBindings();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void CreateView()
    {
        webView = layout.FindViewById<WebView>(Resource.Id.webView);
        // Wiping cache, history, form data and all cookies means no earlier sign-in session is
        // reused, so the user signs in from scratch.
        webView.ClearCache(true);
        webView.ClearHistory();
        webView.ClearFormData();
        webView.Settings.CacheMode = CacheModes.NoCache;
        webView.Settings.SetAppCacheEnabled(false);
        webView.Settings.JavaScriptEnabled = true;

        CookieManager.Instance.RemoveAllCookie();
        var connectWebViewClient = new ConnectWebViewClient();
        connectWebViewClient.PageStarted += ConnectWebViewClient_PageStarted;
        connectWebViewClient.PageFinished += ConnectWebViewClient_PageFinished;

        webView.SetWebViewClient(connectWebViewClient);
    }

    private void SetDataBindings()
    {
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        // The current busy state is applied once here, because PropertyChanged reports only later
        // changes.
        this.RenderBusy(ViewModel.IsBusy);
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        try
        {
            if (e.PropertyName == nameof(ViewModel.IsBusy))
            {
                this.RenderBusy(ViewModel.IsBusy);
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    private void RenderBusy(bool visible)
    {
        // Invisible, unlike Gone, keeps the WebView's space in the layout while it is busy.
        this.webView.Visibility = visible ? ViewStates.Invisible : ViewStates.Visible;
    }

    private void ConnectWebViewClient_PageStarted(object? sender, string e)
    {
        try
        {
            ViewModel.OnNavigationStartedCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    /// <summary>
    /// This handler is async void because it handles an event. The try/catch here is the only place
    /// an exception from the awaited command is caught.
    /// </summary>
    private async void ConnectWebViewClient_PageFinished(object? sender, ConnectWebViewClient.PageFinishedEventArgs ea)
    {
        try
        {
            await ViewModel.OnNavigationFinishedCommand(ea.Url);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    public override void OnDestroyView()
    {
        try
        {
            base.OnDestroyView();
            // Unsubscribing stops the view model from calling RenderBusy on a view that has been
            // torn down.
            ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    public class ConnectWebViewClient : WebViewClient
    {
        /// <summary>
        /// Holds the last URL passed to OnPageFinished, which is used to drop repeated finishes of
        /// the same urn:ietf:wg:oauth address.
        /// </summary>
        private string lastUrl;

        public event EventHandler<string>? PageStarted;
        public event EventHandler<PageFinishedEventArgs>? PageFinished;

        public override void OnPageStarted(WebView view, string url, Bitmap favicon)
        {
            PageStarted?.Invoke(this, url);
            base.OnPageStarted(view, url, favicon);
        }

        public override void OnPageFinished(WebView view, string url)
        { 
            // The condition guards only the invoke below it. Other URLs always fire PageFinished,
            // while a URL starting with urn:ietf:wg:oauth in any case fires only when it differs
            // from the previous one. For example, finishes of A, then urn:ietf:wg:oauth:x, then
            // urn:ietf:wg:oauth:x fire only for the first two.
            if (!url.StartsWith("urn:ietf:wg:oauth", StringComparison.InvariantCultureIgnoreCase) || url != lastUrl)
            PageFinished?.Invoke(this, new PageFinishedEventArgs(url));
            lastUrl = url;
            base.OnPageFinished(view, url);
        }

        [Obsolete]
        public override bool ShouldOverrideUrlLoading(WebView? view, string? url)
        {
            // Every requested URL is loaded in this same WebView, and returning true stops it from
            // being handed to any other app.
            view.LoadUrl(url);
            return true;
        }

        public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
        {
            // This newer overload behaves the same, taking the URL from the request.
            view.LoadUrl(request.Url.ToString());
            return true;
        }

        public class PageFinishedEventArgs : EventArgs
        {
            public string Url { get; private set; }
            public PageFinishedEventArgs(string url)
            {
                Url = url;
            }
        }
    }
}
