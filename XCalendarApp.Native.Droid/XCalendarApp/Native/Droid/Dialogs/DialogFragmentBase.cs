using System;
using System.ComponentModel;
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using DialogFragment = AndroidX.Fragment.App.DialogFragment;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;

using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Common.Platform;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;
using XCalendarApp.Native.ViewModels.Common;
using XCalendarApp.Native.XGui;
using XCalendarApp.Model.XGuiImpl;

namespace XCalendarApp.Native.Droid.Dialogs
{
    /// <summary>
    /// Base class for all dialog fragments, handling persistence functionality and system back button.
    /// </summary>
    /// <typeparam name="T">Types of view model the given fragment is using</typeparam>
    public abstract class DialogFragmentBase<T> : DialogFragment, IDialogFragment where T : IDialogVM
    {
        // internal cache for speeding up color resource access during activity lifetime
        private readonly Color dialogDisabledOverlayColor;
        /// <summary>
        /// The overlay and sidebar colours are read once in the constructor, so this needs
        /// MainActivity.Instance to be set before any dialog is built.
        /// </summary>
        private readonly Color dialogLargeSidebarsColor;

        // back ground blocking layer
        protected Toolbar toolbar;
        /// <summary>
        /// The spinner and the disable layer are created together in CreateDialogContainer, and
        /// SetBusyState touches both, so both must exist before IsBusy changes.
        /// </summary>
        private ProgressBar busyIndicator;
        private View disableLayer;

        private int layoutResourceId;
        /// <summary>
        /// The wait semaphore is only stored here; it is handed in by whoever opens the dialog.
        /// </summary>
        private SemaphoreSlim waitSemaphore;

        /// <summary>
        /// When this is true, toolbar is assigned in CreateDialogContainer, and subclasses that use
        /// toolbar in OnCreateView depend on that.
        /// </summary>
        private bool createToolbar;
        protected View layout;

        private KeyboardUtil keyboardUtil;

        public T ViewModel { get; protected set; }

        protected XNavigationManager Navigator => XNavigationManager.Instance;


        /// <summary>
        /// Subclasses pass their layout resource, their view model, the toolbar choice and the
        /// semaphore; each dialog shown here passes true for the toolbar.
        /// </summary>
        protected DialogFragmentBase(int layoutResourceId, T viewModel, bool createToolbar, SemaphoreSlim waitSemaphore)
        {
            this.layoutResourceId = layoutResourceId;
            this.waitSemaphore = waitSemaphore;
            this.ViewModel = viewModel;
            this.createToolbar = createToolbar;

            // get some colors in advance
            dialogDisabledOverlayColor = MainActivity.Instance.Resources.GetColorExt(Resource.Color.dialog_content_screen_disable_overlay);
            dialogLargeSidebarsColor = MainActivity.Instance.Resources.GetColorExt(Resource.Color.dialog_large_screen_sidebar);
        }

        /// <summary>
        /// Called from super class when creating dialog.
        /// No dialog title on top of this dialog.
        /// </summary>
        public override Dialog OnCreateDialog(Bundle savedInstanceState)
        {
            // Any failure while building the window is reported as fatal and then rethrown, so the
            // fragment never carries on without a dialog.
            try
            {
                // create full screen dialog
                var dialog = base.OnCreateDialog(savedInstanceState);

                // Remove the title bar inside a Dialog/DialogFragment for fullscreen version.
                // Normal task bar version is not effected because it has parent window with its own title bar.
                // This leads to a situation that dialog has only one entry in the back stack and still gets
                // destroyed only after the second back press by the user.
                dialog.Window.RequestFeature(WindowFeatures.NoTitle);

                return dialog;
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
                throw;
            }
        }

        protected void SetKeyboardMargin(View marginView)
        {
            // A new KeyboardUtil replaces any earlier one, so only the last view passed in gets
            // the keyboard margin.
            keyboardUtil = new KeyboardUtil(MainActivity.Instance, marginView);
        }

        /// <summary>
        /// this functions creates the dialog with layoutResourceId as the content view,
        /// wraps it into the current parent layout, 
        /// creates toolbar if necessary,
        /// adds screen disabled layer and busy indicator
        /// </summary>
        private View CreateDialogContainer(Context context, View content, bool createToolbar)
        {
            // create full screen blocking layer
            var screenLayout = new FrameLayout(context);
            // The outer frame is clickable so touches inside the dialog do not reach views behind
            // it.
            screenLayout.SetBackgroundColor(ColorHelper.GetThemeBackgroundColor());
            screenLayout.Clickable = true;

            // create the content
            content = CreateContentView(context, content);
            // Children of a FrameLayout are drawn in the order they are added, so content goes
            // first, then the disable layer over it, then the spinner on top.
            screenLayout.AddView(content);

            // add background blocker
            CreateDisableLayer(context);
            // The disable layer is clickable, so while it is visible it takes the touches meant
            // for the content below it.
            screenLayout.AddView(disableLayer);

            // add spinner
            busyIndicator = CreateBusyIndicator(context);
            screenLayout.AddView(busyIndicator);

            // create toolbar if necessary
            if (createToolbar)
            {
                // With a toolbar, the toolbar sits above the frame in a vertical layout, so the
                // overlay and spinner cover only the content and never the toolbar.
                var popupContainer = new LinearLayout(context)
                {
                    Orientation = Android.Widget.Orientation.Vertical
                };

                // do not use layoutInflater to prevent adding to layout
                toolbar = new Toolbar(context);
                popupContainer.AddView(toolbar);
                popupContainer.AddView(screenLayout);

                return popupContainer;
            }

            // without further content
            return screenLayout;
        }

        /// <summary>
        /// For mobile devices and dialogs created to show in dedicated window, this method returns the passed content.
        /// Only for tablets, we create additional side bars showing the page content of the previous pages.
        /// </summary>
        private View CreateContentView(Context context, View content)
        {
            // for mobile devices and dialogs created to show in dedicated window, return directly
            if (ShowsDialog || DeviceInfo.FormFactor == FormFactorType.Mobile)
            {
                // Only an embedded dialog on a tablet gets side bars; a dialog in its own window,
                // or any dialog on a phone, keeps its content as it is.
                return content;
            }
            else
            {
                // for tablets, create additional side bars
                var screenSize = ScreenHelper.GetScreenSize();

                LinearLayout parentLayout = new LinearLayout(context) { Orientation = Orientation.Horizontal };

                var bars = new View(context);
                bars.SetBackgroundColor(dialogLargeSidebarsColor);
                // Both bars get width 0 and weight 1, so they share the space left after the
                // content width equally.
                var lp = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent) { Weight = 1 };
                bars.LayoutParameters = lp;
                parentLayout.AddView(bars);

                // The content width is 60% of the longer screen side, capped at the shorter side.
                // For example, 2560x1600 gives min(1600, 1536) = 1536 px, and 1600x1000 gives
                // min(1000, 960) = 960 px.
                int contentSize = (Math.Max(screenSize.WidthInPixels, screenSize.HeightInPixels) * 60) / 100;
                contentSize = Math.Min(Math.Min(screenSize.WidthInPixels, screenSize.HeightInPixels), contentSize);

                var contentLp = new LinearLayout.LayoutParams(contentSize, ViewGroup.LayoutParams.MatchParent);
                content.LayoutParameters = contentLp;
                parentLayout.AddView(content);

                var bars2 = new View(context);
                bars2.SetBackgroundColor(dialogLargeSidebarsColor);
                // Reusing lp gives the right bar exactly the same weight as the left one, which
                // keeps the content centred.
                bars2.LayoutParameters = lp;
                parentLayout.AddView(bars2);

                return parentLayout;
            }
        }

        private void CreateDisableLayer(Context context)
        {
            // The overlay starts with no visibility set; SetBusyState shows or hides it together
            // with the spinner.
            disableLayer = new View(context);
            disableLayer.SetBackgroundColor(dialogDisabledOverlayColor);
            disableLayer.Clickable = true;
        }

        /// <summary>
        /// Create a spinner that is centered in the screen
        /// </summary>
        private ProgressBar CreateBusyIndicator(Context context)
        {
            // The spinner is indeterminate and centred with wrap-content size inside the
            // full-screen frame.
            var progressBar = new ProgressBar(context) { Indeterminate = true };
            var lp = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
            lp.Gravity = GravityFlags.Center;
            progressBar.LayoutParameters = lp;

            return progressBar;
        }

        /// <summary>
        /// Handling properties from view model
        /// </summary>
        private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            try
            {
                // Only IsBusy is handled here; subclasses watch their own properties with their
                // own handlers.
                if (e.PropertyName == nameof(ViewModel.IsBusy))
                {
                    SetBusyState(ViewModel.IsBusy);
                }
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /// <summary>
        /// Subclasses that override this should still update the spinner and the overlay together,
        /// or the dialog may look busy while still taking input.
        /// </summary>
        protected virtual void SetBusyState(bool isBusy)
        {
            // change visibility of busy indicator
            busyIndicator.Visibility = isBusy.ToVisibilityKeepSpace();
            // change visibility of disable Layer
            disableLayer.Visibility = isBusy.ToVisibilityKeepSpace();
        }

        protected void Toolbar_NavigationClick(object sender, EventArgs e)
        {
            try
            {
                // The toolbar's back arrow goes through the same path as OnBackCommand, so the
                // view model decides how the dialog is closed.
                OnBackCommand();
            }
            catch (Exception exc)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(exc);
            }
        }

        /******************************************************************************/
        // functional interface

        #region pattern https://github.com/MvvmCross/MvvmCross-Forms-Samples/blob/master/XFTriCal/XFTriCal.Droid/Ui/Views/BaseDetailView.cs

        public void OnBackCommand()
        {
            ViewModel.OnBackCommand();
        }

        #endregion


        /******************************************************************************/
        // to be implmemented by derived classes

        public abstract void OnCreateView();
    }
}
