/*
 * A spinner of arbitrary objects shown as strings, which reports the user's choice as an object
 * through SelectedItemChanged. SetItems must run first: it builds the adapter through the virtual
 * CreateAdapter and marks the selected item's position on both the adapter and the spinner.
 * SetSelectedItem moves the selection within those items, and the ItemSelected handler keeps the
 * adapter's selected position in step with the spinner. Enabled and Visibility handle the
 * background and an enclosing GroupLabel.
 */
using Android.Graphics.Drawables;
using AndroidX.AppCompat.Widget;
using Android.Content;
using Android.Util;
using Android.Runtime;
using static Android.Widget.AdapterView;
using System.Collections.Generic;
using PrideTia.Apps.Native.Droid.Util;
using PrideTia.Apps.Native.Droid;
using BraneLin.Apps.Common.DependencyServices;
using Android.Views;
using System;
using System.Linq;
using BraneLin.Apps.Common.ExceptionHandling;

namespace Controls
{
    public class StringSpinner : AppCompatSpinner
    {
        //==============================================================
        #region Private Fields

        private BaseListAdapter<object> stringAdapter;

        /// <summary>
        /// Background at construction; restored on enable, removed while disabled.
        /// </summary>
        private Drawable selectorDrawable;

        #endregion
        //===============================================================
        #region Public Events 

        /// <summary>
        /// Gives the value as an object since that is what the view-model typically has
        /// </summary>
        public event Action<object> SelectedItemChanged;

        #endregion
        //===============================================================
        #region Constructors

        public StringSpinner(Context context) : base(context)
        {
            Initialize();
        }

        public StringSpinner(nint javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            Initialize();
        }

        public StringSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        public StringSpinner(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }

        #endregion
        //===============================================================
        #region Private Initialization Methods

        // DOES NOT CALL THE VIEW-MODEL, except for SelectedItemChanged
        protected virtual BaseListAdapter<object> CreateAdapter(List<object> items)
        {
            // The adapter is built with the main activity from the dependency service rather than
            // with this view's own Context.
            MainActivityBase mainActivity = XDependencyService.Get<IMainActivityAccessor>().MainActivity;

            // Each item is shown by its ToString result, so the items must not be null.
            var adapter = new StringSpinnerAdapter<object>(this, mainActivity, items, (t) => t.ToString());

            return adapter;
        }

        #endregion
        //===============================================================
        #region Public Helper Methods

        public void SetItems<T>(List<T> items, T selectedItem)
        {
            // Items are copied into a new List<object> so one adapter type serves any T; every
            // call replaces the adapter.
            stringAdapter = CreateAdapter(items.Cast<object>().ToList());

            var index = stringAdapter.GetPosition(selectedItem);
            // The adapter learns the selected position before it is attached, so its first
            // rendering already knows the selection.
            stringAdapter.SelectedItemPosition = index;

            Adapter = stringAdapter;

            // The adapter's stored position and the spinner's own selection are separate, so both
            // are set.
            SetSelection(index);
        }

        public void SetSelectedItem(object selectedItem)
        {
            // Relies on stringAdapter from an earlier SetItems call; before that it is null.
            var index = stringAdapter.GetPosition(selectedItem);

            stringAdapter.SelectedItemPosition = index;

            SetSelection(index);
        }

        #endregion
        //===============================================================
        #region Private Initialization Methods

        private void Initialize()
        {
            selectorDrawable = Background;

            // Every constructor path subscribes this handler, which keeps the adapter and
            // listeners informed of selection changes.
            ItemSelected += StringSpinner_ItemSelected;
        }

        #endregion
        //===============================================================
        #region Public Properties

        public override bool Enabled
        {
            get => base.Enabled;
            set
            {
                base.Enabled = value;

                Background = (value) ? selectorDrawable : null;
            }
        }

        public override ViewStates Visibility
        {
            get => base.Visibility;
            set
            {
                base.Visibility = value;

                if (Parent is GroupLabel groupLabel)
                {
                    groupLabel.Visibility = value;
                }
            }
        }

        #endregion
        //===============================================================
        #region Control Event Handlers

        private void StringSpinner_ItemSelected(object sender, ItemSelectedEventArgs e)
        {
            try
            {
                stringAdapter.SelectedItemPosition = e.Position; // set the position here

                var selectedItem = stringAdapter[e.Position];  // pass the selected object

                // Raised without comparing against the previous item; listeners receive the item
                // object rather than its index.
                SelectedItemChanged?.Invoke(selectedItem);
            }
            catch (Exception ex)
            {
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #endregion
        //===============================================================
    }
}
