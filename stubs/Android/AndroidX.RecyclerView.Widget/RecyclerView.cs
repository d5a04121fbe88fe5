// Stands in for AndroidX RecyclerView: the adapter makes a view holder per item (OnCreateViewHolder +
// OnBindViewHolder), all items are children (no recycling); the linear layout manager keeps the first visible
// position, and scrolling (ScrollToPositionWithOffset, host hook RecyclerView.ScrollToPosition) tells the scroll
// listeners.
using Android.Content;
using Android.Util;
using Android.Views;

namespace AndroidX.RecyclerView.Widget
{
    public class RecyclerView : ViewGroup
    {
        private Adapter _adapter;
        private LayoutManager _layoutManager;
        private readonly List<OnScrollListener> _scrollListeners = new List<OnScrollListener>();
        private readonly List<ViewHolder> _holders = new List<ViewHolder>();

        public RecyclerView(Context context) : base(context) { }

        public RecyclerView(Context context, IAttributeSet attrs) : base(context, attrs) { }

        public Adapter GetAdapter() => _adapter;

        public void SetAdapter(Adapter adapter)
        {
            if (_adapter != null) _adapter.Owner = null;
            _adapter = adapter;
            if (adapter != null) adapter.Owner = this;
            Rebuild();
        }

        public void SetLayoutManager(LayoutManager layout)
        {
            _layoutManager = layout;
            if (layout != null) layout.Owner = this;
        }

        public void AddOnScrollListener(OnScrollListener listener) => _scrollListeners.Add(listener);

        /// <summary>Host hook: the view holders of the items, in order.</summary>
        public IReadOnlyList<ViewHolder> ViewHolders => _holders;

        internal void Rebuild()
        {
            RemoveAllViews();
            _holders.Clear();
            if (_adapter == null) return;
            for (int i = 0; i < _adapter.ItemCount; i++)
            {
                var holder = _adapter.OnCreateViewHolder(this, _adapter.GetItemViewType(i));
                holder.Position = i;
                _adapter.OnBindViewHolder(holder, i);
                _holders.Add(holder);
                AddView(holder.ItemView);
            }
            if (_layoutManager != null && _layoutManager.FirstVisible >= _adapter.ItemCount) _layoutManager.FirstVisible = _adapter.ItemCount - 1;
        }

        /// <summary>Host hook: scrolls so that <paramref name="position"/> is the first visible item.</summary>
        public void ScrollToPosition(int position)
        {
            if (_layoutManager == null) return;
            var old = _layoutManager.FirstVisible;
            _layoutManager.FirstVisible = position;
            // dy here is the change in item position, not pixels as in the real onScrolled, and it
            // is reported even though nothing moves on screen.
            Scrolled(0, position - old);
        }

        internal void Scrolled(int dx, int dy)
        {
            foreach (var listener in _scrollListeners.ToList()) listener.OnScrolled(this, dx, dy);
        }

        /// <summary>Items stacked vertically.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            int height = 0, width = 0;
            foreach (var child in Children)
            {
                MeasureChildWithMargins(child, widthMeasureSpec, 0, MeasureSpec.MakeMeasureSpec(0, MeasureSpecMode.Unspecified), 0);
                height += child.MeasuredHeight;
                width = Math.Max(width, child.MeasuredWidth);
            }
            SetMeasuredDimension(ResolveSize(width + PaddingLeft + PaddingRight, widthMeasureSpec), ResolveSize(height + PaddingTop + PaddingBottom, heightMeasureSpec));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            // Children are always stacked from the top padding and FirstVisible is ignored, so the
            // view never shows a scrolled position as the real RecyclerView does.
            var y = PaddingTop;
            foreach (var child in Children)
            {
                child.Layout(PaddingLeft, y, PaddingLeft + child.MeasuredWidth, y + child.MeasuredHeight);
                y += child.MeasuredHeight;
            }
        }

        public abstract class Adapter : Java.Lang.Object
        {
            internal RecyclerView Owner { get; set; }

            public abstract int ItemCount { get; }

            public virtual int GetItemViewType(int position) => 0;

            public abstract ViewHolder OnCreateViewHolder(ViewGroup parent, int viewType);

            public abstract void OnBindViewHolder(ViewHolder holder, int position);

            public void NotifyDataSetChanged() => Owner?.Rebuild();
        }

        public abstract class ViewHolder : Java.Lang.Object
        {
            protected ViewHolder(Android.Views.View itemView) { ItemView = itemView; }

            public Android.Views.View ItemView { get; }

            public int Position { get; internal set; } = -1;
        }

        public abstract class LayoutManager : Java.Lang.Object
        {
            internal RecyclerView Owner { get; set; }

            internal int FirstVisible { get; set; } = -1;
        }

        public abstract class OnScrollListener : Java.Lang.Object
        {
            public virtual void OnScrolled(RecyclerView recyclerView, int dx, int dy) { }

        }

        public abstract class SmoothScroller : Java.Lang.Object
        {
        }
    }

    public class LinearLayoutManager : RecyclerView.LayoutManager
    {
        public LinearLayoutManager(Context context) { }

        /// <summary>-1 (NO_POSITION) when nothing is laid out.</summary>
        public int FindFirstVisibleItemPosition()
        {
            var count = Owner?.GetAdapter()?.ItemCount ?? 0;
            if (count == 0) return -1;
            return Math.Max(0, Math.Min(FirstVisible, count - 1));
        }

        public void ScrollToPositionWithOffset(int position, int offset)
        {
            // The offset is ignored here; the real method places the item that many pixels from
            // the top edge.
            var old = FirstVisible;
            FirstVisible = position;
            Owner?.Scrolled(0, position - old);
        }
    }

    public class LinearSmoothScroller : RecyclerView.SmoothScroller
    {
        public LinearSmoothScroller(Context context) { }

        /// <summary>0 = SNAP_TO_ANY.</summary>
        protected virtual int VerticalSnapPreference => 0;
    }
}
