/*
 * Vertical layout that shows every item of a list adapter as a plain child view, without scrolling
 * or view recycling. Assigning Adapter registers a data observer and builds the children. Each
 * data change the adapter reports rebuilds all children through Fill. When IsItemClickable is set,
 * each child gets a touch-feedback background and raises ItemClick with its position.
 */
using System;
using global::Android.Content;
using global::Android.Database;
using global::Android.Runtime;
using global::Android.Util;
using global::Android.Views;
using global::Android.Widget;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;

namespace Controls
{
    public class ItemsControl : LinearLayout
    {
        #region Variables
        private IListAdapter adapter;
        /// <summary>
        /// Observer registered on the current adapter; null when none is registered.
        /// </summary>
        private ItemsControlDataObserver adapterObserver;
        #endregion
        #region Properties
        /// <summary>
        /// Read only by Fill, so it takes effect only if set before Adapter is assigned or before
        /// the next rebuild.
        /// </summary>
        public bool IsItemClickable
        {
            get;
            set;
        }

        #endregion
        #region Events
        public event EventHandler<AdapterView.ItemClickEventArgs> ItemClick;
        #endregion
        #region Constructor
        public ItemsControl(Context context) : base(context)
        {
            Initialize();
        }
        public ItemsControl(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }
        public ItemsControl(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public ItemsControl(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion
        #region Private Methods
        private void Initialize()
        {
            Orientation = Orientation.Vertical;
        }

        private void OnItemClick(int position)
        {
            if (ItemClick != null)
            {
                // The parent argument is null and the id is 0; only the sender and the position
                // carry meaning.
                ItemClick(this, new AdapterView.ItemClickEventArgs(null, this, position, 0));
            }
        }
        #endregion
        #region Public Methods
        public void Fill()
        {
            // Each call discards and re-creates all children, so every data change costs work in
            // proportion to the item count.
            RemoveAllViews();
            int itemCount = adapter.Count;
            int selectableItemBackgroundResourceId = ResourceAttributeHelper.SelectableItemBackgroundResourceId;
            for (int i = 0; i < itemCount; i++)
            {
                // No convertView is passed, so the adapter must create a new view for each item.
                View view = adapter.GetView(i, null, null);

                if (IsItemClickable)
                {
                    // Copy of i, because a lambda capturing the loop variable would see its final
                    // value, itemCount, in every click handler.
                    int position = i;
                    view.SetBackgroundResource(selectableItemBackgroundResourceId);
                    view.Clickable = true;
                    view.Click += (sender, e) =>
                    {
                        try
                        {
                            OnItemClick(position);
                        }
                        catch (Exception ex)
                        {
                            // Exceptions thrown by ItemClick handlers go to the global fatal
                            // handler instead of escaping the click callback.
                            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                        }
                    };
                }
                AddView(view);
            }
        }
        #endregion
        #region Överriden Methods
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            if (disposing)
            {
                // On Dispose(true), unregisters from the adapter so the adapter no longer holds an
                // observer of this control.
                UnregisterAdapterObserver();
            }
        }

        #endregion
        #region Overriden Properties
        public IListAdapter Adapter
        {
            get
            {
                return adapter;
            }
            set
            {
                // Runs before the field is replaced, so the observer is removed from the old
                // adapter.
                UnregisterAdapterObserver();
                adapter = value;
                adapterObserver = new ItemsControlDataObserver(this);
                adapter.RegisterDataSetObserver(adapterObserver);
                // Builds the children right away, since the observer only reacts to later changes.
                Fill();
            }
        }

        private void UnregisterAdapterObserver()
        {

            if (adapterObserver != null)
            {
                // Uses the adapter field, which still refers to the adapter the observer was
                // registered with.
                adapter.UnregisterDataSetObserver(adapterObserver);
                adapterObserver = null;
            }
        }
        #endregion

        public class ItemsControlDataObserver : DataSetObserver
        {
            #region Variables
            private ItemsControl itemsControl;
            #endregion
            #region Constructor
            public ItemsControlDataObserver(ItemsControl itemsControl)
            {
                this.itemsControl = itemsControl;
            }
            #endregion
            #region Overriden Methods
            /// <summary>
            /// Only OnChanged is overridden, so an invalidation from the adapter does not trigger a
            /// rebuild.
            /// </summary>
            public override void OnChanged()
            {
                itemsControl.Fill();
            }
            #endregion
        }

    }
}
