/*
 * Hosts an in-app WebView for an OAuth sign-in. OnCreateView resets the WebView's cache, history,
 * form data and cookies, attaches a ConnectWebViewClient, loads the view model's sign-in URL and
 * then binds the busy state. The client keeps every navigation inside the WebView and reports page
 * starts and finishes, which the fragment forwards to the view model's navigation commands; the
 * finished URL is what the view model is given. While IsBusy is true the WebView is hidden. The
 * PropertyChanged subscription made at creation is removed in OnDestroyView.
 */
using Android.Graphics;
using Android.Views;
using Android.Webkit;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Localization;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using System;
using System.ComponentModel;

namespace XCalendarApp.Native.Droid.Dialogs.Accounts
{
    public class ConnectOAuthAccountDialogFragment : DialogFragmentBase<ConnectOAuthAccountDialogVM>
    {
        private WebView webView;

        public ConnectOAuthAccountDialogFragment(ConnectOAuthAccountDialogVM vm, System.Threading.SemaphoreSlim waitSemaphore) :
            base(Resource.Layout.Dialog_Account_Connect, vm, true, waitSemaphore)
        {
        }

        public override void OnCreateView()
        {
            try
            {
                // CreateView must run first because it assigns webView and sets its client, so the
                // load below is reported through PageStarted and PageFinished.
                CreateView();

                var url = ViewModel.GetSignInUrl();
                webView.LoadUrl(url);

                // RenderBusy reads webView, so bindings must come after CreateView, and the first
                // call syncs visibility with the current IsBusy.
                SetDataBindings();

                SetKeyboardMargin(webView);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void CreateView()
        {
            webView = layout.FindViewById<WebView>(Resource.Id.webview);

            // Clearing cache, history, form data and all cookies means no session left from an
            // earlier sign-in carries into this one.
            webView.ClearCache(true);
            webView.ClearHistory();
            webView.ClearFormData();
            webView.Settings.CacheMode = CacheModes.NoCache;
            webView.Settings.SetAppCacheEnabled(false);

            webView.Settings.JavaScriptEnabled = true;
            CookieManager.Instance.RemoveAllCookie();

            var connectClient = new ConnectWebViewClient();
            connectClient.PageStarted += ConnectWebViewClient_PageStarted;
            connectClient.PageFinished += ConnectWebViewClient_PageFinished;
            webView.SetWebViewClient(connectClient);
        }

        private void SetDataBindings()
        {
            ViewModel.PropertyChanged += ViewModel_PropertyChanged;
            RenderBusy(ViewModel.IsBusy);
        }

        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                if(e.PropertyName == nameof(ViewModel.IsBusy))
                {
                    RenderBusy(ViewModel.IsBusy);
                }
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }

        private void RenderBusy(bool visible)
        {
            // Invisible rather than Gone keeps the WebView's space in the layout while it is
            // hidden.
            webView.Visibility = visible ? ViewStates.Invisible : ViewStates.Visible;
        }

        private void ConnectWebViewClient_PageStarted(object sender, string e)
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
        /// This handler is async void, so exceptions from the awaited command surface only inside
        /// this try and are passed to the global handler.
        /// </summary>
        private async void ConnectWebViewClient_PageFinished(object sender, ConnectWebViewClient.PageFinishedEventArgs ea)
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
            /// URL from the previous OnPageFinished call, used to drop a repeated finish for the
            /// same oauth urn.
            /// </summary>
            private string lastUrl;
            public event EventHandler<string> PageStarted;
            public event EventHandler<PageFinishedEventArgs> PageFinished;

            public override void OnPageStarted(WebView view, string url, Bitmap favicon)
            {
                PageStarted?.Invoke(this, url);
                base.OnPageStarted(view, url, favicon);
            }

            public override void OnPageFinished(WebView view, string url)
            {
                // Some providers use deeplinking and will go to urn:ietf:wg:oauth which will fire OnPageFinished twice.
                // We filter it here so we only fire OnPageFinished once with content that we need.
                if (!url.StartsWith("urn:ietf:wg:oauth", StringComparison.InvariantCultureIgnoreCase) || url != lastUrl)
                {
                    PageFinished?.Invoke(this, new PageFinishedEventArgs(url));
                }
                lastUrl = url;

                base.OnPageFinished(view, url);
            }

            [Obsolete]
            public override bool ShouldOverrideUrlLoading(WebView view, string url)
            {
                // Loading the URL in the same WebView and returning true keeps every redirect
                // inside this dialog, so each hop passes through OnPageStarted and OnPageFinished.
                view.LoadUrl(url);
                return true;
            }

            public override bool ShouldOverrideUrlLoading(WebView view, IWebResourceRequest request)
            {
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
}
