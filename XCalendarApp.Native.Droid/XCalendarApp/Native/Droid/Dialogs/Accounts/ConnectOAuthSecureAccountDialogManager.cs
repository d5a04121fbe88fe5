/*
 * Start an OAuth sign-in in a Custom Tab, or in the default browser when the Custom Tabs service
 * can't be bound. When the app later receives the redirect URL through the lifecycle controller's
 * event, a waiting dialog is opened for that URL. A lazily created single instance holds the
 * Custom Tabs manager, the view model from the last Show call and the default browser label, which
 * is read once at construction. Show must run before a redirect arrives, or the event is ignored.
 */
using Android.Content;
using AndroidX.Browser.CustomTabs;
using System;
using System.Linq;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Native.XGui;
using XCalendarApp.Common.Web;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Diagnostics;
using XCalendarApp.Common.DependencyServices;
using XCalendarApp.Common.Analytics;
using static XCalendarApp.Common.Analytics.DallaLinAnalytics;
using XCalendarApp.Native.Droid.Util;

namespace XCalendarApp.Native.Droid.Dialogs.Accounts
{
    public class ConnectOAuthSecureAccountDialogManager
    {
        private static ConnectOAuthSecureAccountDialogManager instance;
        public static ConnectOAuthSecureAccountDialogManager Instance
        {
            get
            {
                // Created on first access. The constructor subscribes to the OAuth URL event, and
                // nothing here unsubscribes.
                if (instance == null)
                {
                    instance = new ConnectOAuthSecureAccountDialogManager();
                }
                return instance;
            }
        }

        private CustomTabsActivityManager oAuthCustomTabsActivityManager;
        private ConnectOAuthAccountDialogVM viewModel;
        /// <summary>
        /// Label of the default browser, or null when the lookup threw; both the browser check and
        /// the analytics events read it.
        /// </summary>
        private string defaultBrowserPackageLabel;

        private ConnectOAuthSecureAccountDialogManager()
        {
            oAuthCustomTabsActivityManager = new CustomTabsActivityManager(MainActivity.Instance);

            DroidAppLifeCycleController.Instance.OnOAuthUrl += Instance_OnOAuthUrl;

            setBrowserInfo();
        }

        private void setBrowserInfo()
        {
            try
            {
                defaultBrowserPackageLabel = XDependencyService.Get<IXDiagnostics>().GetDefaultBrowser();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exc);
            }
        }



        public void Warmup()
        {
            oAuthCustomTabsActivityManager.Warmup(0);
        }

        public void Show(ConnectOAuthAccountDialogVM viewModel)
        {
            // The browser check catches its own exceptions, so it never stops Show from opening
            // the sign-in URL.
            checkDefaultBrowser();

            // Stored so the OAuth URL handler can build the waiting dialog from it; a later Show
            // replaces it.
            this.viewModel = viewModel;
            string signInUrl = viewModel.GetSignInUrl();

            //if custom tabs can not use, we use the default app
            if (oAuthCustomTabsActivityManager.BindService(null))
            {
                //see https://riptutorial.com/android/example/32265/using-customtabsintent-builder
                var builder = new CustomTabsIntent.Builder(oAuthCustomTabsActivityManager.Session)
                          .SetToolbarColor(MainActivity.Instance.Resources.GetColorExt(Resource.Color.android_colorAccent))
                          .SetShowTitle(true)
                          .SetStartAnimations(MainActivity.Instance, Resource.Animation.slide_in_right, Resource.Animation.slide_out_left)
                          .SetExitAnimations(MainActivity.Instance, Resource.Animation.slide_in_right, Resource.Animation.slide_out_left);
                var closeButtonIcon = Android.Graphics.BitmapFactory.DecodeResource(MainActivity.Instance.Resources, Resource.Drawable.ic_cross);
                builder.SetCloseButtonIcon(closeButtonIcon);

                var customTabsIntent = builder.Build();
                CustomTabsHelper.AddKeepAliveExtra(MainActivity.Instance, customTabsIntent.Intent);
                customTabsIntent.LaunchUrl(MainActivity.Instance, Android.Net.Uri.Parse(signInUrl));

            }
            else
            {
                WebBrowser.OpenUrl(signInUrl);
            }
        }

        private void checkDefaultBrowser()
        {
            try
            {
                // null is in the list, so an unknown browser (lookup failed or returned null) is
                // not reported. Only labels outside this list trigger the analytics event and the
                // Chrome snackbar.
                var defaultBrowsers = new string[] { null, "Browser", "Chrome", "Firefox", "DuckDuckGo", "Opera" };

                if (!defaultBrowsers.Contains(defaultBrowserPackageLabel))
                {
                    TrackEvent(AnalyticsEventCategory.Connect, AnalyticsEventAction.NonstandardBrowser, defaultBrowserPackageLabel);

                    // The snackbar appears only if the choose-account dialog currently exists.
                    ChooseAccountDialogFragment.Instance?.ShowSnackbarDefaultChromeBrowser();

                }//if
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedError(exc);
            }
        }

        private void Instance_OnOAuthUrl(object sender, XCalendarApp.Native.XGui.OAuthUrlEventArgs e)
        {
            // A redirect that arrives before any Show call is dropped, since there is no view
            // model to continue the flow.
            if (viewModel != null)
            {
                // The ?? "Unknown" fallback keeps the analytics label non-null when no browser
                // label was read.
                TrackEvent(AnalyticsEventCategory.Connect, AnalyticsEventAction.Started_custom_browser, defaultBrowserPackageLabel ?? "Unknown");

                var vm = new ConnectOAuthWaitingDialogVM(viewModel, e.Url);
                XDependencyService.Get<IXNavigationManager>().Show(vm);
            }
        }
    }
}
