/*
 * Base activity that subclasses complete with the container resource ids and root view that
 * NavigationManagerBase uses to place fragments and snackbars. It hides the soft keyboard for the
 * focused view. It sends the back button first to the registered navigation manager, and falls
 * back to the default activity behaviour when no dialog fragment takes the press.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Views.InputMethods;
using AndroidX.AppCompat.App;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using PrideTia.Apps.ViewModels.Interfaces;

namespace PrideTia.Apps.Native.Droid
{
    public abstract class MainActivityBase : AppCompatActivity
    {
        public View LastAnchor { get; set; }
        public abstract int ResourceIdDialogFragmentViewContainer { get; }
        public abstract int ResourceIdFragmentViewContainer { get; }

        public abstract View RootView { get; protected set; }

        public void HideKeyboard()
        {
            try
            {
                var inputMethodManager = (InputMethodManager)GetSystemService(InputMethodService);
                // With no focused view there is no window token to pass, so the hide call is
                // skipped.
                if (CurrentFocus != null)
                {
                    inputMethodManager.HideSoftInputFromWindow(CurrentFocus.WindowToken, HideSoftInputFlags.NotAlways);
                }
            }
            catch (Exception exc)
            {
                // Errors are reported and not rethrown, so a failed hide does not interrupt the
                // navigation step that called it.
                GlobalExceptionHandler.HandleUnexpectedError(exc);
            }
        }

        [Obsolete]
        public override void OnBackPressed()
        {
            try
            {
                // The cast needs the registered INavigationManager to derive from
                // NavigationManagerBase; HandleBackPress returns true when the top dialog fragment
                // took the press.
                var navigationManager = (NavigationManagerBase)XDependencyService.Get<INavigationManager>();
                if (!navigationManager.HandleBackPress())
                {
                    base.OnBackPressed();
                }
            }
            catch (Exception exc)
            {
                // Unlike HideKeyboard, a failure here goes to the fatal handler.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }
    }
}
