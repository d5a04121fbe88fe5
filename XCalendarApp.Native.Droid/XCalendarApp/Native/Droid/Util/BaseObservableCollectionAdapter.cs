/*
 * Base list adapter that binds an ObservableCollection to an Android list. It inflates rows from
 * one layout resource and leaves filling each row to subclasses through the abstract GetView(item,
 * view). Any collection change calls NotifyDataSetChanged, so the list reads Count and its rows
 * again.
 */
namespace XCalendarApp.Native.Droid.Util {
    using Android.App;
    using Android.Views;
    using Android.Widget;
    using System.Collections.ObjectModel;
    using System.Collections.Specialized;

    public abstract class BaseObservableCollectionAdapter<T> : BaseAdapter<T> where T : class {

        private int resource;
        private ObservableCollection<T> items;
        private Activity context;

        protected abstract void GetView(T item, View convertView);

        public BaseObservableCollectionAdapter(int resource, Activity context, ObservableCollection<T> items) {
            this.resource = resource;
            this.context = context;
            this.items = items;
            // Subscribes in the constructor and never unsubscribes, so the collection keeps a
            // reference to this adapter.
            items.CollectionChanged += Items_CollectionChanged;
        }

        private void Items_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e) {
            this.NotifyDataSetChanged();
        }

        public override long GetItemId(int position) {
            // Uses the position as the id, so ids shift when items are inserted or removed.
            return position;
        }

        public override T this[int position] {
            get { return items[position]; }
        }

        public override int Count {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent) {
            var item = items[position];
            if(convertView == null) {
                // Rows are inflated only when no recycled view is passed in. Subclasses must
                // therefore set every field of a row, because a recycled row still shows the
                // previous item's content.
                convertView = context.LayoutInflater.Inflate(resource, null);
            }

            GetView(item, convertView);

            return convertView;
        }
    }
}
