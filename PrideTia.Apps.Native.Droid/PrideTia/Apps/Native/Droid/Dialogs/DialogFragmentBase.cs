using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using BraneLin.Apps.Common.DependencyServices;
using BraneLin.Apps.Common.ExceptionHandling;
using BraneLin.Apps.Common.Platform;
using Google.Android.Material.FloatingActionButton;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.ViewModels.Interfaces;
using System;
using System.ComponentModel;
using System.Threading;
using Toolbar = AndroidX.AppCompat.Widget.Toolbar;
using BraneLin.Apps.UI.Droid.Util;

namespace PrideTia.Apps.Native.Droid.Dialogs;

/// <summary>
/// Base for full-screen dialog fragments bound to a view model: wraps the inflated layout in a
/// toolbar, a disable overlay, a busy spinner and, on tablets shown inline, side bars.
/// </summary>
public abstract class DialogFragmentBase<T> : AndroidX.Fragment.App.DialogFragment, IDialogFragment where T : IDialogVM
{
    private readonly IResourceDefinitions _resourceDefinitions;
    private readonly Android.Graphics.Color dialogDisabledOverlayColor;
    private readonly Android.Graphics.Color dialogLargeSidebarsColor;
    protected Toolbar toolbar;
    public T ViewModel { get; protected set; }
    private ProgressBar busyIndicator;
    private View disableLayer;
    private int layoutResourceId;
    private SemaphoreSlim waitSemaphore;
    private bool createToolbar;
    private bool _useKeyboardMargin;
    protected View layout;
    private LinearLayout _outerFrame;
    private KeyboardUtil keyboardUtil;
    public MainActivityBase MainActivity { get; private set; }

    protected void SetHeaderBackgroundColor(Color color)
    {
        _outerFrame.SetBackgroundColor(color);
        if (toolbar != null)
        {
            toolbar.SetBackgroundColor(color);
        }
    }

    /// <summary>
    /// Resolves the main activity and both overlay colors at construction, so the main activity
    /// accessor must already be registered before any subclass is created.
    /// </summary>
    protected DialogFragmentBase(int layoutResourceId, bool createToolbar = true, bool useKeyboardMargin=false)
    {
        this.layoutResourceId = layoutResourceId;
        this.createToolbar = createToolbar;
        this._useKeyboardMargin = useKeyboardMargin;

        MainActivity = ((IMainActivityAccessor)XDependencyService.Get<IMainActivityAccessor>()).MainActivity;

        _resourceDefinitions = XDependencyService.Get<IResourceDefinitions>();

        dialogDisabledOverlayColor = MainActivity.Resources.GetColorExt(Resource.Color.dialog_disabled_overlay);
        dialogLargeSidebarsColor = MainActivity.Resources.GetColorExt(Resource.Color.dialog_large_sidebars);

    }

    /// <summary>
    /// Must be called before the fragment creates its view, because OnCreateView and the handlers
    /// read ViewModel without a null check.
    /// </summary>
    public void Init(T viewModel, SemaphoreSlim waitSemaphore)
    {
        ViewModel = viewModel;
        this.waitSemaphore = waitSemaphore;
    }

    public override Dialog OnCreateDialog(Bundle savedInstanceState)
    {
        try
        {
            var dialog = base.OnCreateDialog(savedInstanceState);
            // The title feature has to be requested before the window content is set, which is why
            // it happens here and not in OnCreateView.
            dialog.Window.RequestFeature(WindowFeatures.NoTitle);

            return dialog;
        }
        catch (Exception e)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(e);
            throw;
        }
    }

    /// <summary>
    /// This method should traditionally be placed in the OnCreateView() method.  However, when additional
    /// layout layers are used (such as for disabling the layout, busy indicator or tablet sidebars), then
    /// the OnCreateView must be overridden and should call this method.
    /// </summary>
    public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
    {
        // Inflated without attaching so the content can be placed into the wrapper built next;
        // subclasses read it through the layout field.
        layout = inflater.Inflate(layoutResourceId, container, false);

        View dialogContainer = CreateDialogContainer(inflater.Context, layout, createToolbar);

        // The overlay and spinner follow IsBusy from the start and on every later change.
        SetBusyState(ViewModel.IsBusy);
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;

        // Runs last so toolbar, layout, disableLayer and busyIndicator are already assigned when
        // subclasses use them.
        this.OnCreateView();
        return dialogContainer;
    }

    private void SetKeyboardMargin(View marginView)
    {
        keyboardUtil = new KeyboardUtil(MainActivity, marginView);
    }

    /// <summary>
    /// Child order in the frame sets the drawing order: content at the bottom, then the disable
    /// layer, then the spinner on top.
    /// </summary>
    private View CreateDialogContainer(Android.Content.Context context, View content, bool createToolbar)
    {
        var container = new FrameLayout(context);
        container.SetBackgroundColor(ColorHelper.GetThemeBackgroundColor());
        // Being clickable keeps touches from reaching anything behind the dialog.
        container.Clickable = true;

        content = CreateContentView(context, content);

        // Add layout
        container.AddView(content);

        // Disable
        CreateDisableLayer(context);
        container.AddView(disableLayer);

        // Add busy indicator
        busyIndicator = CreateBusyIndicator(context);
        container.AddView(busyIndicator);

        _outerFrame = new LinearLayout(context);
        _outerFrame.Orientation = Android.Widget.Orientation.Vertical;
        
        // Lets the outer frame pad itself for the status and navigation bars.
        _outerFrame.SetFitsSystemWindows(true);

        // Toolbar
        if(createToolbar)
        {
            toolbar = new Toolbar(context);
            _outerFrame.AddView(toolbar);
        }

        _outerFrame.AddView(container);

        // Prior to Android 30 (R), the manifest attribute windowSoftInputMode can't resize the screen if the keyboard pops up.
        // This workaround helps resize the layout so it doesn't hide control receiving focus
        if((int)Android.OS.Build.VERSION.SdkInt <= 29 && _useKeyboardMargin)
        {
            var info = XDependencyService.Get<IDeviceInfo>();

            // Only for phones and fragments not shown as a dialog
            if (info.FormFactor == FormFactorType.Small || !this.ShowsDialog)
            {
                SetKeyboardMargin(container);
            }
        }

        return _outerFrame;
    }

    /// <returns>The view container created by this method</returns>
    private View CreateContentView(Android.Content.Context context, View content)
    {
        var info = XDependencyService.Get<IDeviceInfo>();

        if(this.ShowsDialog || info.FormFactor == FormFactorType.Small)
        {
            return content;
        }
        else
        {
            // Tablets 

            var screenSize = ScreenHelper.GetScreenSize();
            var layout = new LinearLayout(context)
            {
                Orientation = Orientation.Horizontal
            };

            var side1 = new View(context);
            side1.SetBackgroundColor(dialogLargeSidebarsColor);
            var weighted = new LinearLayout.LayoutParams(0, ViewGroup.LayoutParams.MatchParent)
            {
                Weight = 1
            };
            side1.LayoutParameters = weighted;
            layout.AddView(side1);

            // The content width is 60% of the longer screen side, capped at the shorter side; for
            // example 2560x1600 gives 1536, and 1600x1000 gives 960.
            var maxWidth = Math.Max(screenSize.WidthInPixels, screenSize.HeightInPixels) * 60 / 100;
            maxWidth = Math.Min(Math.Min(screenSize.WidthInPixels, screenSize.HeightInPixels), maxWidth);

            var layoutParams = new LinearLayout.LayoutParams(maxWidth, ViewGroup.LayoutParams.MatchParent);
            content.LayoutParameters = layoutParams;
            layout.AddView(content);

            var side2 = new View(context);
            side2.SetBackgroundColor(dialogLargeSidebarsColor);
            // Both side bars share one weighted params object, so they split the leftover width
            // equally.
            side2.LayoutParameters = weighted;
            layout.AddView(side2);

            return layout;
        }        
    }

    private void CreateDisableLayer(Android.Content.Context context)
    {
        disableLayer = new View(context);
        disableLayer.SetBackgroundColor(dialogDisabledOverlayColor);
        // A clickable overlay swallows taps so the controls under it can't be used while busy.
        disableLayer.Clickable = true;
    }

    private ProgressBar CreateBusyIndicator(Android.Content.Context context)
    {
        var busyIndicator = new ProgressBar(context)
        {
            Indeterminate = true
        };
        var busyIndicatorParams = new FrameLayout.LayoutParams(WindowManagerLayoutParams.WrapContent, WindowManagerLayoutParams.WrapContent)
        {
            Gravity = GravityFlags.Center
        };
        busyIndicator.LayoutParameters = busyIndicatorParams;

        return busyIndicator;
    }

    /// <summary>
    /// Only IsBusy changes are acted on; other property changes are ignored.
    /// </summary>
    private void ViewModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
    {
        try
        {
            if(e.PropertyName == nameof(ViewModel.IsBusy))
            {
                SetBusyState(ViewModel.IsBusy);
            }
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    /// <summary>
    /// Overlay and spinner are always shown or hidden together.
    /// </summary>
    protected virtual void SetBusyState(bool isBusy)
    {
        busyIndicator.Visibility = isBusy.ToVisibilityKeepSpace();
        disableLayer.Visibility = isBusy.ToVisibilityKeepSpace();
    }

    /// <summary>
    /// Releases the caller of ShowAndWait once the dialog's view is gone; clearing the field stops
    /// a second release if the view is destroyed again.
    /// </summary>
    public override void OnDestroyView()
    {
        base.OnDestroyView();
        ViewModel.PropertyChanged -= ViewModel_PropertyChanged;
        keyboardUtil?.Dispose();
        keyboardUtil = null;
        if (waitSemaphore != null)
        {
            waitSemaphore.Release(1);
            waitSemaphore = null;
        }
    }

    /// <summary>
    /// This method is handled (replaces) the OnCreateView method.  It does not return a View - the returned view
    /// should be cast explictly to the type used to inflate the layout.  Toolbar, layout, disableLayer and busyIndicator
    /// are all set before this method is called.
    /// </summary>
    public abstract void OnCreateView();

    protected void Toolbar_NavigationClick(object sender, EventArgs e)
    {
        try
        {
            OnBackCommand();
        }
        catch (Exception ex)
        {
            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
        }
    }

    /// <summary>
    /// Both the toolbar navigation click and callers outside the class go through the view model.
    /// </summary>
    public void OnBackCommand()
    {
        this.ViewModel.OnBackCommand();
    }
}
