/*
 * Dialog fragment shown while an OAuth sign-in completes. Once its view is created, it passes the
 * redirect URL to the connect view model's navigation-finished command.
 */
using Android.App;
using Android.OS;
using Android.Views;
using System;
using System.Threading;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.ViewModels.Dialogs;
using XCalendarApp.Native.ViewModels.Dialogs.Accounts;
using XCalendarApp.Native.XGui;

namespace XCalendarApp.Native.Droid.Dialogs.Accounts
{
    [IDFragment("connectOAuthWaitingDialogFragment")]
    public class ConnectOAuthWaitingDialogFragment : DialogFragmentBase<ConnectOAuthWaitingDialogVM>
    {
        public ConnectOAuthWaitingDialogFragment(
            ConnectOAuthWaitingDialogVM vm, 
            SemaphoreSlim waitSemaphore)
            : base(Resource.Layout.ConnectOAuthWaitingDialogLayout, vm, true, waitSemaphore)
        {
        }




        //will be called on the main thread
        public override async void OnCreateView()
        {
            // Because this is an async void method that nothing awaits, failures of the command
            // are caught here and handled as fatal.
            try
            {
                //notify the view model about opening
                await ViewModel.ConnectOAuthAccountDialogVM.OnNavigationFinishedCommand(ViewModel.RedirectUrl);

            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

    }
}
