/*
 * Shows a waiting dialog after the browser redirect and, when created, passes the redirect URL to
 * the original OAuth view model's navigation-finished command, the same command the embedded
 * WebView calls on page finish.
 */
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Dialogs.Accounts;

namespace PrideTia.Apps.Native.Droid.Dialogs.Accounts;

public class ConnectOAuthWaitingDialogFragment : DialogFragmentBase<ConnectOAuthWaitingDialogVM>
{
    public ConnectOAuthWaitingDialogFragment()
        : base(Resource.Layout.DialogConnectOAuthWaiting, true, false)
    {
    }
    public override async void OnCreateView()
    {
        try
        {
            await ViewModel.ConnectOAuthAccountDialogVM.OnNavigationFinishedCommand(ViewModel.RedirectUrl);
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }
}
