/*
 * A vertical LinearLayout that shows every item of an IListAdapter as a plain child view, without
 * scrolling or view recycling. Setting Adapter registers a data observer and calls Fill. Whenever
 * the adapter reports a change, the observer calls Fill again, which removes all children and asks
 * the adapter for a fresh view per position. When IsItemClickable is true at fill time, each view
 * gets the selectable background and a click handler that raises ItemClick with its position.
 */
using Android.Widget;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Runtime;
using System;
using Android.Database;
using Android.Graphics;
using static Android.Widget.AdapterView;
using PrideTia.Apps.Native.Droid.Util;
using BraneLin.Apps.Common.ExceptionHandling;

namespace Controls
{
    public class ItemsControl : LinearLayout
    {
        //===============================================================
        #region Private Fields

        private IListAdapter adapter;
        /// <summary>
        /// Observer registered on the current adapter; null when none is registered.
        /// </summary>
        private ItemsControlDataObserver adapterObserver;

        #endregion
        //===============================================================
        #region Public Events and Properties

        public event EventHandler<ItemClickEventArgs> ItemClick;

        /// <summary>
        /// Read only during Fill, so changing it has no effect until the next refill.
        /// </summary>
        public bool IsItemClickable
        {
            get; set;
        }

        #endregion
        //===============================================================
        #region Constructors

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

        public ItemsControl(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Initialize();
        }

        #endregion
        //======================================================================
        #region Private Initialization Methods

        void Initialize()
        {
            Orientation = Orientation.Vertical;
        }

        #endregion
        //===============================================================
        #region Public Properties

        public IListAdapter Adapter
        {
            get => adapter;
            set
            {
                // Stop watching the old adapter
                UnregisterAdapterObserver();

                // Set the new adapter
                adapter = value;

                // Watch the new adapter
                adapterObserver = new ItemsControlDataObserver(this);
                // The new value must not be null, since the observer is registered on it straight
                // away.
                adapter.RegisterDataSetObserver(adapterObserver);

                // Load from the new adapter
                Fill();
            }
        }

        #endregion
        //===============================================================
        #region Private Helper Methods

        void UnregisterAdapterObserver()
        {
            // Uses the adapter field, so it has to run before that field is replaced; the Adapter
            // setter calls it first for that reason.
            if (adapterObserver is not null)
            {
                adapter.UnregisterDataSetObserver(adapterObserver);
                adapterObserver = null;
            }
        }

        #endregion
        //==============================================================
        #region Public Functions

        public void Fill()
        {
            // Every refill discards all children and builds new ones, so views are never reused.
            RemoveAllViews();

            int count = adapter.Count;

            int selectableItemBackgroundResourceId = ResourceAttributeHelper.SelectableItemBackgroundResourceId;

            // Inflate the new items
            for (int position = 0; position < count; position++)
            {
                // Null convertView and parent make the adapter create a new view each time.
                View view = adapter.GetView(position, null, null);

                if (IsItemClickable)
                {
                    // A C# for loop shares one position variable across iterations, so the lambda
                    // captures this copy instead; without it, every item of a three-item list
                    // would report position 3.
                    int tempPosition = position;

                    view.SetBackgroundResource(selectableItemBackgroundResourceId);
                    view.Clickable = true;

                    // Handlers belong to views created in this pass, which the next Fill removes,
                    // so they do not pile up.
                    view.Click += (sender, e) =>
                    {
                        try
                        {
                            OnItemClick(tempPosition);
                        }
                        catch (Exception ex)
                        {
                            GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
                        }
                    };
                }

                AddView(view);
            }
        }
        
        private void OnItemClick(int position)
        {
            // The event args carry no parent, this control as the view and 0 as the id; only the
            // position identifies the item.
            ItemClick?.Invoke(this, new ItemClickEventArgs(null, this, position, 0));
        }

        // NOTE: If this control will be reused, you need to redo the initialization
        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);

            // Unregistering stops the adapter from calling Fill on this control after it is
            // disposed.
            if (disposing)
            {
                UnregisterAdapterObserver();
            }
        }
        #endregion
        //==============================================================
        #region ItemsControlDataObserver Helper Class

        public class ItemsControlDataObserver : DataSetObserver
        {
            private ItemsControl itemsControl;

            public ItemsControlDataObserver(ItemsControl itemsControl)
            {
                this.itemsControl = itemsControl;
            }

            public override void OnChanged()
            {
                // Any data change causes a full rebuild rather than an update of single rows.
                itemsControl.Fill();
            }
        }
        #endregion
        //==============================================================
    }
}
