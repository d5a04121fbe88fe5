// Stands in for Mono.Android's Android.Widget adapters: BaseAdapter notifies its observers; the adapter views
// (ListView, GridView, Spinner) create their item views through GetView/GetDropDownView.
using Android.Database;
using Android.Views;

namespace Android.Widget
{
    /// <summary>
    /// Adapters notify their registered observers from a copy of the list, and an adapter view
    /// rebuilds its child views from the adapter whenever an adapter is set or reports a change.
    /// </summary>
    public interface IAdapter
    {
        int Count { get; }
        Java.Lang.Object GetItem(int position);
        long GetItemId(int position);
        View GetView(int position, View convertView, ViewGroup parent);
        void RegisterDataSetObserver(DataSetObserver observer);
        void UnregisterDataSetObserver(DataSetObserver observer);
    }

    public interface IListAdapter : IAdapter
    {
    }

    public interface ISpinnerAdapter : IAdapter
    {
        View GetDropDownView(int position, View convertView, ViewGroup parent);
    }

    public abstract class BaseAdapter : Java.Lang.Object, IListAdapter, ISpinnerAdapter
    {
        private readonly List<DataSetObserver> _observers = new List<DataSetObserver>();

        protected BaseAdapter() { }

        public abstract int Count { get; }
        public abstract Java.Lang.Object GetItem(int position);
        public abstract long GetItemId(int position);
        public abstract View GetView(int position, View convertView, ViewGroup parent);

        public virtual View GetDropDownView(int position, View convertView, ViewGroup parent) => GetView(position, convertView, parent);

        public virtual void RegisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Add(observer); }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer) { lock (_observers) _observers.Remove(observer); }

        public void NotifyDataSetChanged()
        {
            DataSetObserver[] observers;
            lock (_observers) observers = _observers.ToArray();
            foreach (var observer in observers) observer.OnChanged();
        }

    }

    public abstract class BaseAdapter<T> : BaseAdapter
    {
        protected BaseAdapter() { }

        public abstract T this[int position] { get; }

        public override Java.Lang.Object GetItem(int position) => this[position] as Java.Lang.Object;
    }

    /// <summary>Base of the adapter views: an adapter, a selected position and the item events. Host hooks:
    /// PerformItemClick / PerformItemLongClick (a tap / long press on item view <c>GetChildAt(position)</c>).</summary>
    public abstract class AdapterView : ViewGroup
    {
        private IAdapter _adapter;
        private readonly AdapterObserver _observer;

        protected AdapterView(Android.Content.Context context) : base(context) { _observer = new AdapterObserver(this); }

        protected AdapterView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { _observer = new AdapterObserver(this); }

        protected AdapterView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { _observer = new AdapterObserver(this); }

        protected AdapterView(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { _observer = new AdapterObserver(this); }

        public event EventHandler<ItemClickEventArgs> ItemClick;
        public event EventHandler<ItemLongClickEventArgs> ItemLongClick;
        public event EventHandler<ItemSelectedEventArgs> ItemSelected;
        public event EventHandler<NothingSelectedEventArgs> NothingSelected;

        protected IAdapter RawAdapter
        {
            get => _adapter;
            set
            {
                _adapter?.UnregisterDataSetObserver(_observer);
                _adapter = value;
                _adapter?.RegisterDataSetObserver(_observer);
                SelectedItemPosition = _adapter != null && _adapter.Count > 0 ? Math.Max(0, Math.Min(SelectedItemPosition, _adapter.Count - 1)) : -1;
                OnAdapterChanged();
            }
        }

        public int Count => _adapter?.Count ?? 0;

        public int SelectedItemPosition { get; protected set; } = -1;

        public virtual void SetSelection(int position) { SelectedItemPosition = position; }

        /// <summary>Rebuilds the item views from the adapter.</summary>
        protected virtual void OnAdapterChanged()
        {
            // Every item gets a child view, and each is handed the old child at its position as
            // convertView; Android's ListView and GridView create only the rows that fit on screen
            // and recycle views that scroll off.
            var old = Children.ToList();
            RemoveAllViews();
            for (int i = 0; i < Count; i++)
            {
                var view = _adapter.GetView(i, i < old.Count ? old[i] : null, this);
                if (view.Parent is ViewGroup parent) parent.RemoveView(view);
                AddView(view);
            }
        }

        /// <summary>
        /// Only the event is raised here; Android's version also plays the click sound and sends an
        /// accessibility click event before returning true.
        /// </summary>
        public bool PerformItemClick(View view, int position, long id)
        {
            var handlers = ItemClick;
            if (handlers == null) return false;
            handlers(this, new ItemClickEventArgs(this, view, position, id));
            return true;
        }

        public bool PerformItemLongClick(View view, int position, long id)
        {
            var handlers = ItemLongClick;
            if (handlers == null) return false;
            var args = new ItemLongClickEventArgs(true, this, view, position, id);
            handlers(this, args);
            return args.Handled;
        }

        /// <summary>The view shown for an item.</summary>
        internal virtual View ItemView(int position) => GetChildAt(position);

        protected void RaiseItemSelected(int position)
        {
            if (position >= 0 && position < Count)
                ItemSelected?.Invoke(this, new ItemSelectedEventArgs(this, ItemView(position), position, _adapter.GetItemId(position)));
            else
                NothingSelected?.Invoke(this, new NothingSelectedEventArgs(this));
        }

        /// <summary>
        /// All children are stacked in one column at their measured size, GridView included, with
        /// no scrolling; Android lays a GridView out in a grid of columns.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            var y = PaddingTop;
            foreach (var child in Children)
            {
                if (child.Visibility == ViewStates.Gone) continue;
                child.Layout(PaddingLeft, y, PaddingLeft + child.MeasuredWidth, y + child.MeasuredHeight);
                y += child.MeasuredHeight;
            }
        }

        private sealed class AdapterObserver : DataSetObserver
        {
            private readonly AdapterView _view;

            public AdapterObserver(AdapterView view) { _view = view; }

            public override void OnChanged()
            {
                if (_view.SelectedItemPosition >= _view.Count) _view.SelectedItemPosition = _view.Count - 1;
                _view.OnAdapterChanged();
            }
        }

        public class ItemClickEventArgs : EventArgs
        {
            public ItemClickEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemLongClickEventArgs : EventArgs
        {
            public ItemLongClickEventArgs(bool handled, AdapterView parent, View view, int position, long id)
            {
                Handled = handled;
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public bool Handled { get; set; }
            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class ItemSelectedEventArgs : EventArgs
        {
            public ItemSelectedEventArgs(AdapterView parent, View view, int position, long id)
            {
                Parent = parent;
                View = view;
                Position = position;
                Id = id;
            }

            public AdapterView Parent { get; }
            public View View { get; }
            public int Position { get; }
            public long Id { get; }
        }

        public class NothingSelectedEventArgs : EventArgs
        {
            public NothingSelectedEventArgs(AdapterView parent) { Parent = parent; }

            public AdapterView Parent { get; }
        }
    }

    public class ListView : AdapterView
    {
        public ListView(Android.Content.Context context) : base(context) { }

        public ListView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public ListView(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }
    }

    public class GridView : AdapterView
    {
        public GridView(Android.Content.Context context) : base(context) { }

        public GridView(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public IListAdapter Adapter
        {
            get => (IListAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        /// <summary>Asks the adapter for every item view again.</summary>
        public void InvalidateViews() => OnAdapterChanged();
    }

    /// <summary>A spinner shows the view of its selected item (GetView) and raises ItemSelected after a selection
    /// change, posted to the UI thread as Android does (also for the first item once an adapter is set). Host hook:
    /// SetSelection(position) is what picking an entry of the drop-down does; DropDownViews builds the drop-down.</summary>
    public class Spinner : AdapterView
    {
        private int _reportedPosition = -1;
        private bool _checkPosted;

        public Spinner(Android.Content.Context context) : base(context) { }

        public Spinner(Android.Content.Context context, Android.Util.IAttributeSet attrs) : base(context, attrs) { }

        public Spinner(Android.Content.Context context, Android.Util.IAttributeSet attrs, int defStyleAttr) : base(context, attrs, defStyleAttr) { }

        protected Spinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public ISpinnerAdapter Adapter
        {
            get => (ISpinnerAdapter)RawAdapter;
            set => RawAdapter = value;
        }

        public override void SetSelection(int position)
        {
            base.SetSelection(position);
            OnAdapterChanged();
        }

        internal override View ItemView(int position) => position == SelectedItemPosition ? GetChildAt(0) : null;

        /// <summary>Host hook: the drop-down rows as the adapter makes them (GetDropDownView).</summary>
        public IList<View> DropDownViews() =>
            Enumerable.Range(0, Count).Select(i => Adapter.GetDropDownView(i, null, this)).ToList();

        protected override void OnAdapterChanged()
        {
            RemoveAllViews();
            if (SelectedItemPosition >= 0 && SelectedItemPosition < Count)
            {
                var view = RawAdapter.GetView(SelectedItemPosition, null, this);
                if (view.Parent is ViewGroup parent) parent.RemoveView(view);
                AddView(view);
            }
            if (_checkPosted) return;
            _checkPosted = true;
            Post(() =>
            {
                _checkPosted = false;
                if (SelectedItemPosition == _reportedPosition) return;
                _reportedPosition = SelectedItemPosition;
                RaiseItemSelected(SelectedItemPosition);
            });
        }
    }
}
