/*
 * Spinner filled from a list of items of any type, with its own adapter that tracks the selected
 * position. SetItems builds the adapter through the overridable CreateAdapter and selects the
 * given item. A user's selection updates the adapter and raises SelectedItemChanged with the
 * chosen object. Like the other spinners, it hides its background while disabled and copies
 * visibility changes onto a parent GroupLabel.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using AndroidX.AppCompat.Widget;
using XCalendarApp.Common.ExceptionHandling;
using XCalendarApp.Native.Droid.Util;
using XCalendarApp.Native.Droid.Views.Main;

namespace Controls
{
    public class StringSpinner : AppCompatSpinner
    {
        #region Events
        /// <summary>
        /// Receives the selected item as object, boxed when the item type is a value type.
        /// </summary>
        public event Action<object> SelectedItemChanged;
        #endregion Events

        #region Variables
        /// <summary>
        /// Null until SetItems runs.
        /// </summary>
        private BaseListAdapter<object> stringAdapter;
        private Drawable selectorDrawable;
        #endregion
        #region Constructor
        public StringSpinner(Context context) : base(context)
        {
            Initialize();
        }
        public StringSpinner(IntPtr javaReference, Android.Runtime.JniHandleOwnership transfer) : base
            (javaReference, transfer)
        {
            Initialize();
        }
        public StringSpinner(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }
        public StringSpinner(Context context, IAttributeSet attrs, Int32 defStyle) : base(context, attrs, defStyle)
        {
            Initialize();
        }
        #endregion
        #region Private Methods

        protected virtual BaseListAdapter<object> CreateAdapter(List<object> items)
        {
            // Each item's ToString() is its default display text.
            var stringAdapter = new StringSpinnerAdapter<object>(this, MainActivity.Instance, items, t => t.ToString());
            return stringAdapter;
        }

        public void SetItems<T>(List<T> items, T selectedItem)
        {
            // Items are copied into a new List<object>, so one adapter type serves any item type.
            stringAdapter = CreateAdapter(items.Cast<object>().ToList());
            int pos = stringAdapter.GetPosition(selectedItem);
            // The adapter learns the selected position before it is attached and before
            // SetSelection runs.
            stringAdapter.SelectedItemPosition = pos;
            Adapter = stringAdapter;
            SetSelection(pos);
        }
        public void SetSelectedItem(object selectedItem)
        {
            // SetItems must have run first, because the adapter it creates is used here.
            int pos = stringAdapter.GetPosition(selectedItem);
            stringAdapter.SelectedItemPosition = pos;
            SetSelection(pos);
        }

        private void Initialize()
        {
            selectorDrawable = Background;
            ItemSelected += StringSpinner_ItemSelected;
        }

        private void StringSpinner_ItemSelected(object sender, AdapterView.ItemSelectedEventArgs e)
        {
            try
            {
                // Brings the adapter's selected position in line with the spinner before listeners
                // run.
                stringAdapter.SelectedItemPosition = e.Position;
                var selectedItem = stringAdapter[e.Position];

                SelectedItemChanged?.Invoke(selectedItem);
            }
            catch (Exception ex)
            {
                // Exceptions from SelectedItemChanged handlers go to the global fatal handler.
                GlobalExceptionHandler.HandleUnexpectedErrorFatal(ex);
            }
        }
        #endregion Private Methods

        #region Overriden Properties
        public override bool Enabled
        {
            get
            {
                return base.Enabled;
            }
            set
            {
                base.Enabled = value;
                Background = value ? selectorDrawable : null;
            }
        }

        public override Android.Views.ViewStates Visibility
        {
            get
            {
                return base.Visibility;
            }
            set
            {
                base.Visibility = value;
                if (Parent is GroupLabel label)
                {
                    label.Visibility = value;
                }
            }
        }
        #endregion
    }

}
