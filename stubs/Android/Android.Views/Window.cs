// Stands in for Mono.Android's Android.Views.Window: the window of an activity or dialog. Its decor view holds the
// content (Android.Resource.Id.Content); the host runs a layout pass over it with PerformLayout().
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Views
{
    public enum WindowFeatures
    {
        NoTitle = 1
    }

    [Flags]
    public enum WindowManagerFlags
    {
        TranslucentStatus = 67108864,
        DrawsSystemBarBackgrounds = -2147483648
    }

    [Flags]
    public enum SoftInput
    {
        AdjustResize = 16
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent) { }

        public int X { get; set; }
        public int Y { get; set; }
        public GravityFlags Gravity { get; set; }
    }

    public class Window : Java.Lang.Object
    {
        private readonly DecorViewGroup _decor;
        private readonly HashSet<WindowFeatures> _features = new HashSet<WindowFeatures>();

        public Window(Context context)
        {
            Context = context;
            _decor = new DecorViewGroup(context, this);
            ContentParent = new Android.Widget.FrameLayout(context) { Id = Android.Resource.Id.Content };
            _decor.AddView(ContentParent, new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        public Context Context { get; }

        public View DecorView => _decor;

        /// <summary>The content frame (Android.Resource.Id.Content) the activity's or dialog's views go into.</summary>
        public ViewGroup ContentParent { get; }

        internal IBinder Token { get; } = new WindowToken();

        public WindowManagerFlags Flags { get; private set; }

        public WindowManagerLayoutParams Attributes { get; set; } = new WindowManagerLayoutParams();

        public Drawable Background { get; private set; }

        public bool RequestFeature(WindowFeatures featureId) => _features.Add(featureId);

        public void AddFlags(WindowManagerFlags flags) { Flags |= flags; }

        public void SetBackgroundDrawableResource(int resId) { Background = Context.Resources.GetDrawable(resId); }

        public void SetGravity(GravityFlags gravity) { Attributes.Gravity = gravity; }

        public void SetContentView(View view)
        {
            ContentParent.RemoveAllViews();
            ContentParent.AddView(view, view.LayoutParameters ?? new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent));
        }

        /// <summary>Host hook: a layout pass as the view root runs it: measures the decor view at the screen size (or
        /// the given size), lays it out, then calls the tree's global-layout and pre-draw listeners.</summary>
        public void PerformLayout(int width = -1, int height = -1)
        {
            var metrics = Context.Resources.DisplayMetrics;
            if (width < 0) width = metrics.WidthPixels;
            if (height < 0) height = metrics.HeightPixels;
            _decor.Measure(View.MeasureSpec.MakeMeasureSpec(width, MeasureSpecMode.Exactly), View.MeasureSpec.MakeMeasureSpec(height, MeasureSpecMode.Exactly));
            _decor.Layout(0, 0, width, height);
            _decor.ViewTreeObserver.DispatchOnGlobalLayout();
            _decor.ViewTreeObserver.DispatchOnPreDraw();
        }

        private sealed class WindowToken : Java.Lang.Object, IBinder
        {
        }

        /// <summary>The root view of a window.</summary>
        internal sealed class DecorViewGroup : Android.Widget.FrameLayout
        {
            public DecorViewGroup(Context context, Window window) : base(context) { Window = window; }

            public Window Window { get; }
        }
    }
}
