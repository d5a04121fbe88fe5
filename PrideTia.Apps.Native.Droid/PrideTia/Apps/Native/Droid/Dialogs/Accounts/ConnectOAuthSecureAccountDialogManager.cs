/*
 * Opens the OAuth sign-in page in a Custom Tab, or through VMBase.OpenUrl when the tabs service
 * cannot be bound, and turns the redirect back into the app into a waiting dialog. A lazily
 * created single instance holds the current main activity, a CustomTabsActivityManager built from
 * it, the view model from the last Show and the default browser's label. Warmup and Show first
 * re-read the main activity and rebuild the manager if it has changed. The lifecycle controller's
 * OnOAuthUrl callback points at this instance, so a returning redirect opens a
 * ConnectOAuthWaitingDialogVM for the stored view model.
 */
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels;
using PrideTia.Apps.ViewModels.Common;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;
using PrideTia.Apps.ViewModels.Interfaces;
using AndroidX.Browser.CustomTabs;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts;

public class ConnectOAuthSecureAccountDialogManager
{
    private static ConnectOAuthSecureAccountDialogManager instance;
    private CustomTabsActivityManager oAuthCustomTabsActivityManager;
    private PrideTia.Apps.ViewModels.Dialogs.Accounts.ConnectOAuthAccountDialogVM viewModel;
    private MainActivityBase _mainActivity;
    private string? defaultBrowserPackageLabel;

    /// <summary>
    /// One instance per process, using the main activity that is current when it is warmed up or shown.
    /// </summary>
    public static ConnectOAuthSecureAccountDialogManager Instance => instance ?? (instance = new ConnectOAuthSecureAccountDialogManager());

    private ConnectOAuthSecureAccountDialogManager()
    {
        // The main activity is read here and again by refreshMainActivity before each Warmup and
        // Show.
        _mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
        this.oAuthCustomTabsActivityManager = new CustomTabsActivityManager(_mainActivity);

        // This replaces any callback already assigned on the controller, and redirects reach
        // OnOAuthUrl from then on.
        PrideTiaAppLifecycleController.Instance.OnOAuthUrl = OnOAuthUrl;

        setBrowserInfo();
    }

    private void setBrowserInfo()
    {
        try
        {
            // The label is read once per process. A failure is reported as non-fatal and leaves
            // the label null.
            defaultBrowserPackageLabel = XDependencyService.Get<BraneLin.Apps.Common.Platform.IDeviceInfo>().GetDefaultBrowser();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }
    }

    private void refreshMainActivity()
    {
        var mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;
        // A null result keeps the old activity and manager, and only a different activity causes
        // the manager to be rebuilt for it.
        if (mainActivity != null && mainActivity != _mainActivity)
        {
            _mainActivity = mainActivity;
            this.oAuthCustomTabsActivityManager = new CustomTabsActivityManager(_mainActivity);
        }
    }

    public void Warmup() 
    {
        refreshMainActivity();
        oAuthCustomTabsActivityManager.Warmup(0);
    }

    public void Show(PrideTia.Apps.ViewModels.Dialogs.Accounts.ConnectOAuthAccountDialogVM viewModel)
    {
        refreshMainActivity();
        checkDefaultBrowser();

        // The view model is stored so OnOAuthUrl can hand the same one to the waiting dialog when
        // the redirect arrives.
        this.viewModel = viewModel;
        var url = viewModel.GetSignInUrl();

        // When the Custom Tabs service binds, the page opens in a tab with the app's primary
        // toolbar color, popup animations and a back-arrow close icon.
        if (oAuthCustomTabsActivityManager.BindService())
        {
            var colorPrimaryApp = _mainActivity.Resources.GetColorExt(Resource.Color.primary_app);

            var builder = new CustomTabsIntent.Builder(this.oAuthCustomTabsActivityManager.Session)
                .SetToolbarColor((int)colorPrimaryApp)
                .SetShowTitle(true)
                .SetStartAnimations(_mainActivity, Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit)
                .SetExitAnimations(_mainActivity, Resource.Animation.abc_popup_enter, Resource.Animation.abc_popup_exit);

            var backButton = Android.Graphics.BitmapFactory.DecodeResource(_mainActivity.Resources, Resource.Drawable.ic_arrow_back_white_24);
            builder.SetCloseButtonIcon(backButton);

            var customTabsIntent = builder.Build();

            CustomTabsHelper.AddKeepAliveExtra(_mainActivity, customTabsIntent.Intent);
            customTabsIntent.LaunchUrl(_mainActivity, Android.Net.Uri.Parse(url));
        }
        else
        {
            VMBase.OpenUrl(url);
        }
    }

    private void checkDefaultBrowser()
    {
        try
        {
            // A null label counts as allowed, so an unknown default browser shows no hint.
            // Matching is exact and case-sensitive, so for example "chrome" is not in the list.
            string[] allowedBrowsers = new[] { null,  "Browser", "Chrome", "Firefox", "DuckDuckGo", "Opera"};

            if (!allowedBrowsers.Contains(defaultBrowserPackageLabel))//null value means that we couldn't get the value
            {
                // Any other browser is tracked, and the choose-account dialog shows its snackbar
                // if an instance exists.
                VMBase.TrackEvent("HelpDefaultChromeBrowser", defaultBrowserPackageLabel);
                ChooseAccountDialogFragment.Instance?.ShowSnackbarDefaultChromeBrowser();
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedError(ex);
        }
    }

    private void OnOAuthUrl(OAuthUrlEventArgs e)
    {
        // Redirects that arrive before any Show call are ignored, and the view model from the
        // latest Show is used.
        if(viewModel != null)
        {
            VMBase.TrackEvent("OAuthBrowserSucces", defaultBrowserPackageLabel ?? "Unknown");
            var connectOAuthWaitingDialogVM = new PrideTia.Apps.ViewModels.Dialogs.Accounts.ConnectOAuthWaitingDialogVM(viewModel, e.Uri);
            XDependencyService.Get<INavigationManager>().Show(connectOAuthWaitingDialogVM);
        }
    }
}
