// Stands in for AndroidX ViewPager: the adapter instantiates the current page and its neighbours (offscreen limit
// 1) into the pager and destroys pages further away; a change of page tells the page-change listeners. Host
// hooks: SetCurrentItem (a swipe), CurrentPageView.
using Android.Content;
using Android.Database;
using Android.Util;
using Android.Views;

namespace AndroidX.ViewPager.Widget
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected PagerAdapter() { }

        public abstract int Count { get; }

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position) =>
            throw new Java.Lang.UnsupportedOperationException("Required method instantiateItem was not overridden");

        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object) =>
            throw new Java.Lang.UnsupportedOperationException("Required method destroyItem was not overridden");

        public abstract bool IsViewFromObject(View view, Java.Lang.Object @object);

        public virtual int GetItemPosition(Java.Lang.Object @object) => PositionUnchanged;

        public void NotifyDataSetChanged()
        {
            foreach (var observer in _observers.ToList()) observer.OnChanged();
        }

        internal void RegisterObserver(DataSetObserver observer) => _observers.Add(observer);

        internal void UnregisterObserver(DataSetObserver observer) => _observers.Remove(observer);
    }

    public class ViewPager : ViewGroup
    {
        private PagerAdapter _adapter;
        private int _currentItem;
        private readonly Dictionary<int, Java.Lang.Object> _items = new Dictionary<int, Java.Lang.Object>();
        private readonly List<IOnPageChangeListener> _listeners = new List<IOnPageChangeListener>();
        private readonly Observer _observer;

        public ViewPager(Context context) : this(context, null) { }

        public ViewPager(Context context, IAttributeSet attrs) : base(context, attrs) { _observer = new Observer(this); }

        /// <summary>
        /// Any value is accepted here, and one below zero leaves no page instantiated; the real
        /// ViewPager raises values under 1 to 1.
        /// </summary>
        public int OffscreenPageLimit { get; set; } = 1;

        public PagerAdapter Adapter
        {
            get => _adapter;
            set
            {
                if (_adapter != null)
                {
                    _adapter.UnregisterObserver(_observer);
                    foreach (var item in _items.ToList()) _adapter.DestroyItem(this, item.Key, item.Value);
                    _items.Clear();
                }
                _adapter = value;
                _currentItem = 0;
                if (_adapter != null)
                {
                    _adapter.RegisterObserver(_observer);
                    Populate();
                }
            }
        }

        public int CurrentItem
        {
            get => _currentItem;
            set => SetCurrentItem(value, false);
        }

        /// <summary>Host hook: the page view shown now.</summary>
        public View CurrentPageView => _items.TryGetValue(_currentItem, out var item) ? Children.FirstOrDefault(c => _adapter.IsViewFromObject(c, item)) : null;

        public void AddOnPageChangeListener(IOnPageChangeListener listener) => _listeners.Add(listener);

        public void SetCurrentItem(int item, bool smoothScroll)
        {
            if (_adapter == null || _adapter.Count == 0) return;
            item = Math.Max(0, Math.Min(item, _adapter.Count - 1));
            var changed = item != _currentItem;
            _currentItem = item;
            Populate();
            if (!changed) return;
            foreach (var listener in _listeners.ToList())
            {
                listener.OnPageScrolled(item, 0, 0);
                listener.OnPageSelected(item);
            }
        }

        /// <summary>
        /// The adapter gets no StartUpdate, SetPrimaryItem or FinishUpdate calls around these
        /// changes, unlike the real ViewPager.
        /// </summary>
        private void Populate()
        {
            var count = _adapter.Count;
            var first = Math.Max(0, _currentItem - OffscreenPageLimit);
            var last = Math.Min(count - 1, _currentItem + OffscreenPageLimit);
            foreach (var item in _items.Where(i => i.Key < first || i.Key > last).ToList())
            {
                _items.Remove(item.Key);
                _adapter.DestroyItem(this, item.Key, item.Value);
            }
            for (int position = first; position <= last; position++)
            {
                if (_items.ContainsKey(position)) continue;
                var item = _adapter.InstantiateItem(this, position);
                if (item != null) _items[position] = item;
            }
            // Pages share one set of bounds and only the current one is visible, rather than
            // sitting side by side as in the real ViewPager.
            foreach (var child in Children)
                child.Visibility = _items.TryGetValue(_currentItem, out var current) && _adapter.IsViewFromObject(child, current) ? ViewStates.Visible : ViewStates.Invisible;
        }

        private void DataSetChanged()
        {
            foreach (var item in _items.ToList())
            {
                // Only PositionNone is acted on; a page reporting a new position stays under its
                // old key, where the real ViewPager moves it to that position.
                if (_adapter.GetItemPosition(item.Value) != PagerAdapter.PositionNone) continue;
                _items.Remove(item.Key);
                _adapter.DestroyItem(this, item.Key, item.Value);
            }
            if (_adapter.Count > 0) _currentItem = Math.Min(_currentItem, _adapter.Count - 1);
            if (_adapter.Count > 0) Populate();
        }

        /// <summary>Every page gets the pager's size.</summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            SetMeasuredDimension(GetDefaultSize(0, widthMeasureSpec), GetDefaultSize(0, heightMeasureSpec));
            foreach (var child in Children)
                child.Measure(MeasureSpec.MakeMeasureSpec(MeasuredWidth - PaddingLeft - PaddingRight, MeasureSpecMode.Exactly),
                    MeasureSpec.MakeMeasureSpec(MeasuredHeight - PaddingTop - PaddingBottom, MeasureSpecMode.Exactly));
        }

        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            foreach (var child in Children) child.Layout(PaddingLeft, PaddingTop, PaddingLeft + child.MeasuredWidth, PaddingTop + child.MeasuredHeight);
        }

        private sealed class Observer : DataSetObserver
        {
            private readonly ViewPager _pager;

            public Observer(ViewPager pager) { _pager = pager; }

            public override void OnChanged() => _pager.DataSetChanged();
        }

        public interface IOnPageChangeListener
        {
            void OnPageScrollStateChanged(int state);
            void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels);
            void OnPageSelected(int position);
        }
    }
}
