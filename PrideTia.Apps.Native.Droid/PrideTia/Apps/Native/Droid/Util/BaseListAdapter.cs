/*
 * Generic list adapter that keeps the backing list and inflates the row layout only when the list
 * view supplies no recycled view. It then hands the item and the row to a subclass hook to fill
 * in. Selection is held as a position, and changing it or replacing the list redraws the rows
 * through NotifyDataSetChanged.
 */
using AndroidX.RecyclerView.Widget;
using System.Collections.Generic;
using Android.Widget;
using Android.App;
using Android.Views;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.OS;
using Android.Util;
using Java.Lang;

namespace PrideTia.Apps.Native.Droid.Util
{
    public abstract class BaseListAdapter<T> : BaseAdapter<T> where T : class
    {
        /// <summary>
        /// -1 means no item is selected; subclasses compare row positions against this to highlight
        /// a row.
        /// </summary>
        protected int selectedItemPosition = -1;

        public int SelectedItemPosition
        {
            get
            {
                return selectedItemPosition;
            }
            set
            {
                this.selectedItemPosition = value;
                NotifyDataSetChanged();
            }

        }

        int resource;
        protected List<T> items;
        protected Activity context;

        /// <summary>
        /// Subclass hook that binds the item's data into the row, which is either recycled or
        /// freshly inflated from resource.
        /// </summary>
        protected abstract void GetView(T item, View convertView);

        public BaseListAdapter(int resource, Activity context, List<T> items)
        {
            this.resource = resource;
            this.context = context;
            this.items = items;
        }

        public override long GetItemId(int position)
        {
            return position;
        }

        public override T this[int position]
        {
            get { return items[position]; }
        }

        public override int Count
        {
            get { return items.Count; }
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var item = items[position];

            if (convertView == null)
            {
                convertView = context.LayoutInflater.Inflate(resource, parent, false);
            }

            GetView(item, convertView);

            return convertView;
        }

        public int GetPosition(T item)
        {
            // Compares by reference, because == on a generic class-constrained T is object
            // reference equality; returns -1 when the item is not in the list.
            return items.FindIndex(t => t == item);
        }

        public void RefreshItems(List<T> items)
        {
            this.items = items;
            NotifyDataSetChanged();
        }
    }
}
