// Stands in for Mono.Android's Android.Views.View: a view keeps its properties (id, tag, visibility, enabled,
// background, padding, size) and raises its events when the host triggers them (PerformClick, PerformLongClick,
// DispatchDragEvent). Measure/Layout run OnMeasure/OnLayout as Android does, so that custom layouts size their
// children; the host starts a pass with Window.PerformLayout().
using Android.Content;
using Android.Content.Res;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Util;

namespace Android.Views
{
    public enum ViewStates
    {
        Visible = 0,
        Invisible = 4,
        Gone = 8
    }

    [Flags]
    public enum GravityFlags
    {
        NoGravity = 0,
        CenterHorizontal = 1,
        Left = 3,
        Right = 5,
        CenterVertical = 16,
        Center = 17,
        Top = 48,
        Bottom = 80,
        Start = 8388611,
        End = 8388613
    }

    public enum MeasureSpecMode
    {
        Unspecified = 0,
        Exactly = 1073741824,
        AtMost = -2147483648
    }

    public interface IViewParent
    {
        IViewParent Parent { get; }
    }

    public class View : Java.Lang.Object
    {
        private ViewStates _visibility = ViewStates.Visible;
        private bool _enabled = true;
        private ViewTreeObserver _observer;
        private ViewGroup.LayoutParams _layoutParameters;

        public View(Context context)
        {
            Context = context;
        }

        public View(Context context, IAttributeSet attrs) : this(context, attrs, 0) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr) : this(context, attrs, defStyleAttr, 0) { }

        public View(Context context, IAttributeSet attrs, int defStyleAttr, int defStyleRes)
        {
            Context = context;
            Attributes = attrs;
            if (attrs == null) return;
            var id = Attr("id");
            if (id != null) Id = Android.Runtime.ResourceIdManager.ResolveReference(id);
            _visibility = Attr("visibility") switch { "invisible" => ViewStates.Invisible, "gone" => ViewStates.Gone, _ => ViewStates.Visible };
            if (Attr("enabled") == "false") _enabled = false;
            if (Attr("clickable") == "true") Clickable = true;
            var tag = Attr("tag");
            if (tag != null) Tag = LayoutInflater.ResolveText(context, tag);
            // In this stub, android:padding only sets the sides that have no attribute of their
            // own; on Android, android:padding overrides paddingLeft, paddingTop and the other
            // per-side values.
            var padding = Dimension(Attr("padding"), 0);
            PaddingLeft = Dimension(Attr("paddingStart") ?? Attr("paddingLeft"), padding);
            PaddingTop = Dimension(Attr("paddingTop"), padding);
            PaddingRight = Dimension(Attr("paddingEnd") ?? Attr("paddingRight"), padding);
            PaddingBottom = Dimension(Attr("paddingBottom"), padding);
            var background = Attr("background");
            if (background != null)
            {
                var value = Android.Runtime.ResourceIdManager.ResolveValue(background);
                Background = value.StartsWith("#", StringComparison.Ordinal)
                    ? new ColorDrawable(new Color(Resources.ParseColor(value)))
                    : Resources.GetDrawable(Android.Runtime.ResourceIdManager.ResolveReference(background));
            }
        }

        /// <summary>match_parent / wrap_content / a dimension ("8dp", "@dimen/x") in pixels.</summary>
        internal int Dimension(string value, int fallback)
        {
            if (value == null) return fallback;
            switch (value)
            {
                case "match_parent":
                case "fill_parent":
                    return ViewGroup.LayoutParams.MatchParent;
                case "wrap_content":
                    return ViewGroup.LayoutParams.WrapContent;
            }
            value = Android.Runtime.ResourceIdManager.ResolveValue(value);
            return (int)(Resources.ToPixels(value) + 0.5f);
        }

        /// <summary>An android: attribute of the layout element the view is built from (null when absent).</summary>
        internal string Attr(string name) => Attributes?.GetAttributeValue(XmlAttributeSet.AndroidNamespace, name);

        protected View(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Context Context { get; private set; }

        /// <summary>The attributes of the layout element the view was inflated from (null when made in code).</summary>
        internal IAttributeSet Attributes { get; }

        public int Id { get; set; } = -1;

        public Java.Lang.Object Tag { get; set; }

        public IViewParent Parent { get; internal set; }

        public Resources Resources => Context?.Resources ?? Resources.App;

        public virtual ViewStates Visibility
        {
            get => _visibility;
            set => _visibility = value;
        }

        public virtual bool Enabled
        {
            get => _enabled;
            set => _enabled = value;
        }

        public bool Clickable { get; set; }
        public bool Focusable { get; set; }
        public bool FocusableInTouchMode { get; set; }

        public virtual Drawable Background { get; set; }

        public ColorStateList BackgroundTintList { get; set; }

        public int PaddingLeft { get; private set; }
        public int PaddingTop { get; private set; }
        public int PaddingRight { get; private set; }
        public int PaddingBottom { get; private set; }

        public int MinimumHeight { get; private set; }
        public int MinimumWidth { get; private set; }

        public int Left { get; private set; }
        public int Top { get; private set; }
        public int Right { get; private set; }
        public int Bottom { get; private set; }
        public int Width => Right - Left;
        public int Height => Bottom - Top;

        public int MeasuredWidth { get; private set; }
        public int MeasuredHeight { get; private set; }

        public float Alpha { get; set; } = 1f;

        public int ScrollX { get; private set; }
        public int ScrollY { get; private set; }

        /// <summary>Whether RequestLayout was called since the last layout pass.</summary>
        public bool IsLayoutRequested { get; private set; } = true;

        public ViewGroup.LayoutParams LayoutParameters
        {
            get => _layoutParameters;
            set
            {
                _layoutParameters = value;
                RequestLayout();
            }
        }

        /// <summary>The view's window token: the activity window it is shown in (null while detached).</summary>
        public IBinder WindowToken => RootView is Window.DecorViewGroup decor ? decor.Window.Token : null;

        public View RootView
        {
            get
            {
                var view = this;
                while (view.Parent is View parent) view = parent;
                return view;
            }
        }

        /// <summary>One observer per view tree (the root's); listeners added to a detached subtree move to the tree it
        /// joins.</summary>
        public ViewTreeObserver ViewTreeObserver
        {
            get
            {
                var root = RootView;
                return root._observer ??= new ViewTreeObserver();
            }
        }

        internal void MergeObserverInto(View newRoot)
        {
            if (_observer == null) return;
            newRoot.ViewTreeObserver.Merge(_observer);
            _observer = null;
        }

        public event EventHandler Click;
        public event EventHandler<LongClickEventArgs> LongClick;
        public event EventHandler<DragEventArgs> Drag;

        /// <summary>Raises Click as a tap does (only for an enabled view); returns whether a handler ran.</summary>
        public virtual bool PerformClick()
        {
            // Android's performClick calls the click listener on a disabled view too; in this
            // stub, a disabled view raises nothing and returns false.
            if (!Enabled) return false;
            var handlers = Click;
            if (handlers == null) return false;
            handlers(this, EventArgs.Empty);
            return true;
        }

        /// <summary>Host hook: raises LongClick as a long press does; returns whether a handler took it.</summary>
        public virtual bool PerformLongClick()
        {
            // Android's performLongClick also calls the listener on a disabled view; in this stub,
            // a disabled view returns false.
            if (!Enabled) return false;
            var handlers = LongClick;
            if (handlers == null) return false;
            var args = new LongClickEventArgs(true);
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>Host hook: delivers a drag event to the view's Drag handlers.</summary>
        public bool DispatchDragEvent(DragEvent e)
        {
            // This stub does not check Enabled, while Android skips the drag listener of a
            // disabled view.
            var handlers = Drag;
            if (handlers == null) return false;
            var args = new DragEventArgs(true, e);
            handlers(this, args);
            return args.Handled;
        }

        public View FindViewById(int id) => FindViewTraversal(id);

        public T FindViewById<T>(int id) where T : View => (T)FindViewTraversal(id);

        internal virtual View FindViewTraversal(int id) => id == Id ? this : null;

        public void SetBackgroundColor(Color color) { Background = new ColorDrawable(color); }

        public virtual void SetBackgroundResource(int resid) { Background = resid == 0 ? null : Resources.GetDrawable(resid); }

        public void SetBackgroundDrawable(Drawable background) { Background = background; }

        public virtual void SetPadding(int left, int top, int right, int bottom)
        {
            PaddingLeft = left;
            PaddingTop = top;
            PaddingRight = right;
            PaddingBottom = bottom;
            RequestLayout();
        }

        public void SetMinimumHeight(int minHeight) { MinimumHeight = minHeight; RequestLayout(); }

        public virtual void RequestLayout()
        {
            IsLayoutRequested = true;
            (Parent as View)?.RequestLayout();
        }

        public void ScrollTo(int x, int y) { ScrollX = x; ScrollY = y; }

        /// <summary>
        /// Android's measure also checks that OnMeasure set a measured size and throws
        /// IllegalStateException if it did not; this stub runs OnMeasure with no check and no
        /// caching.
        /// </summary>
        public void Measure(int widthMeasureSpec, int heightMeasureSpec) => OnMeasure(widthMeasureSpec, heightMeasureSpec);

        protected virtual void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            // Android uses the larger of the minimum and the background's minimum size here; this
            // stub uses the minimum alone.
            SetMeasuredDimension(GetDefaultSize(MinimumWidth, widthMeasureSpec), GetDefaultSize(MinimumHeight, heightMeasureSpec));
        }

        public static int GetDefaultSize(int size, int measureSpec)
        {
            var mode = MeasureSpec.GetMode(measureSpec);
            return mode == MeasureSpecMode.Unspecified ? size : MeasureSpec.GetSize(measureSpec);
        }

        protected void SetMeasuredDimension(int measuredWidth, int measuredHeight)
        {
            MeasuredWidth = measuredWidth;
            MeasuredHeight = measuredHeight;
        }

        public void Layout(int l, int t, int r, int b)
        {
            var changed = l != Left || t != Top || r != Right || b != Bottom;
            Left = l;
            Top = t;
            Right = r;
            Bottom = b;
            // Android calls onLayout only when the bounds changed or a layout was requested; this
            // stub calls OnLayout on every Layout call.
            OnLayout(changed, l, t, r, b);
            IsLayoutRequested = false;
        }

        protected virtual void OnLayout(bool changed, int left, int top, int right, int bottom) { }

        /// <summary>The visible part of the window: the whole screen here.</summary>
        public void GetWindowVisibleDisplayFrame(Rect outRect)
        {
            var metrics = Resources.DisplayMetrics;
            outRect.Left = 0;
            outRect.Top = 0;
            outRect.Right = metrics.WidthPixels;
            outRect.Bottom = metrics.HeightPixels;
        }

        public bool Post(Action action)
        {
            Looper.MainLooper.Post(_ => action(), null);
            return true;
        }

        /// <summary>Runs the action on the UI thread after the delay.</summary>
        public bool PostDelayed(Action action, long delayMillis)
        {
            Task.Delay(TimeSpan.FromMilliseconds(delayMillis)).ContinueWith(_ => Looper.MainLooper.Post(__ => action(), null));
            return true;
        }

        /// <summary>The drag started last (host hook): its data, shadow and local state.</summary>
        public static DragStart CurrentDrag { get; private set; }

        public bool StartDragAndDrop(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags)
        {
            // This stub only records the drag and ignores the flags; no drag event reaches any
            // view, whereas Android starts a system drag and sends ACTION_DRAG_STARTED to the
            // views.
            CurrentDrag = new DragStart(this, data, shadowBuilder, myLocalState);
            return true;
        }

        public bool StartDrag(ClipData data, DragShadowBuilder shadowBuilder, Java.Lang.Object myLocalState, int flags) =>
            StartDragAndDrop(data, shadowBuilder, myLocalState, flags);

        public static View Inflate(Context context, int resource, ViewGroup root) => LayoutInflater.From(context).Inflate(resource, root);

        public sealed class DragStart
        {
            internal DragStart(View source, ClipData data, DragShadowBuilder shadow, Java.Lang.Object localState)
            {
                Source = source;
                Data = data;
                Shadow = shadow;
                LocalState = localState;
            }

            public View Source { get; }
            public ClipData Data { get; }
            public DragShadowBuilder Shadow { get; }
            public Java.Lang.Object LocalState { get; }
        }

        public class DragShadowBuilder : Java.Lang.Object
        {
            public DragShadowBuilder(View view) { View = view; }

            public View View { get; }
        }

        public class LongClickEventArgs : EventArgs
        {
            public LongClickEventArgs(bool handled) { Handled = handled; }

            public bool Handled { get; set; }
        }

        public class DragEventArgs : EventArgs
        {
            public DragEventArgs(bool handled, DragEvent e)
            {
                Handled = handled;
                Event = e;
            }

            public bool Handled { get; set; }
            public DragEvent Event { get; }
        }

        public static class MeasureSpec
        {
            private const int ModeMask = unchecked((int)0xc0000000);

            public static int MakeMeasureSpec(int size, MeasureSpecMode mode) => (size & ~ModeMask) | ((int)mode & ModeMask);

            public static int GetSize(int measureSpec) => measureSpec & ~ModeMask;

            public static MeasureSpecMode GetMode(int measureSpec) => (MeasureSpecMode)(measureSpec & ModeMask);
        }

        public override string ToString() => GetType().Name + (Id != -1 ? "#" + (Android.Runtime.ResourceIdManager.GetName(Id) ?? Id.ToString()) : "");
    }

    public enum DragAction
    {
        Started = 1,
        Location = 2,
        Drop = 3,
        Ended = 4,
        Entered = 5,
        Exited = 6
    }

    /// <summary>A drag event the host delivers (View.DispatchDragEvent).</summary>
    public class DragEvent : Java.Lang.Object
    {
        public DragEvent(DragAction action, ClipData clipData, Java.Lang.Object localState = null, bool result = false)
        {
            Action = action;
            ClipData = clipData;
            LocalState = localState;
            Result = result;
        }

        public DragAction Action { get; }
        public ClipData ClipData { get; }
        public Java.Lang.Object LocalState { get; }
        public bool Result { get; }
    }
}
